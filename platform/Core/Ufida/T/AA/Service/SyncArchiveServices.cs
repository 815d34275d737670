/*
 * Gives each of these archives the same shape. Each service searches its DTO type through a new
 * DTOPersister, and some also fetch by ID or as a UFTable. Every Create goes through
 * ArchiveCode.Create, which rejects a DTO whose Code fails the persister's uniqueness check, then
 * clears the ID and saves. ProjectService also copies each project's class into ProjectClass after
 * a search.
 */
using System.Collections;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Interface;

// 同步工具(042)取数、新增的基础档案：账号、结算方式、计量单位组、计量单位、机构、收发类别、货位、往来单位分类、项目分类、项目；按条件查询、新增(ID由本库给出；表中已有其编号的不新增)；账号、结算方式、计量单位、机构按ID取，账号、结算方式、计量单位按条件查询。
namespace Ufida.T.AA.Service
{
    /// <summary>新增档案：表中已有其编号的不新增(BusinessException，如凭证服务之于凭证编号)，同步记其未成功；否则以本库的ID新增</summary>
    internal static class ArchiveCode
    {
        /// <summary>
        /// The Code check runs before the ID is cleared, so a rejected DTO keeps the caller's ID.
        /// Example: a unit with Code 01 when 01 is already stored throws BusinessException 编号01已存在
        /// and nothing is written.
        /// </summary>
        internal static void Create(Ufida.T.EAP.Domains.DTO dto)
        {
            // A true result stops the create. The check uses its own DTOPersister, separate from
            // the one that saves.
            if (new DTOPersister().CheckUnqueForCreate(dto, new OqlCommand { OPathStr = "Code" }))
                throw new BusinessException("编号" + dto.Code + "已存在");
            dto.ID = null;
            new DTOPersister().Create(dto);
        }
    }

    /// <summary>账号(AA_BankAccount)</summary>
    public class BankAccountService : IBankAccountService
    {
        public BankAccountDTO FindById(object id) { return (BankAccountDTO)new DTOPersister().SearchByID(new BankAccountDTO(), id); }
        /// <summary>
        /// Returns the rows as a UFTable instead of a list of DTOs, with null select fields.
        /// </summary>
        public UFTable FindTable(string whereOql) { return new DTOPersister().SearchTable(new BankAccountDTO(), new OqlCommand(null, whereOql)); }
        /// <summary>
        /// The one-argument FindList here and in the other services passes null select fields to
        /// the two-argument overload.
        /// </summary>
        public IList FindList(string whereOql) { return FindList(null, whereOql); }
        public IList FindList(string selectFields, string where) { return new DTOPersister().Search(new BankAccountDTO(), new OqlCommand(selectFields, where)); }
        public void Create(BankAccountDTO dto) { ArchiveCode.Create(dto); }
    }

    /// <summary>结算方式(AA_SettleStyle)</summary>
    public class SettleStyleService : ISettleStyleService
    {
        public SettleStyleDTO FindById(object id) { return (SettleStyleDTO)new DTOPersister().SearchByID(new SettleStyleDTO(), id); }
        public IList FindList(string whereOql) { return FindList(null, whereOql); }
        public IList FindList(string selectFields, string where) { return new DTOPersister().Search(new SettleStyleDTO(), new OqlCommand(selectFields, where)); }
        public void Create(SettleStyleDTO dto) { ArchiveCode.Create(dto); }
    }

    /// <summary>计量单位组(AA_UnitGroup)</summary>
    public class UnitGroupService : IUnitGroupService
    {
        public IList FindList(string selectFields, string where) { return new DTOPersister().Search(new UnitGroupDTO(), new OqlCommand(selectFields, where)); }
        public void Create(UnitGroupDTO dto) { ArchiveCode.Create(dto); }
    }

    /// <summary>计量单位(AA_Unit)</summary>
    public class UnitService : IUnitService
    {
        public UnitDTO FindById(object id) { return (UnitDTO)new DTOPersister().SearchByID(new UnitDTO(), id); }
        public IList FindList(string where) { return FindList(null, where); }
        public UFTable FindTable(string where) { return new DTOPersister().SearchTable(new UnitDTO(), new OqlCommand(null, where)); }
        public IList FindList(string selectFields, string where) { return new DTOPersister().Search(new UnitDTO(), new OqlCommand(selectFields, where)); }
        public void Create(UnitDTO dto) { ArchiveCode.Create(dto); }
    }

    /// <summary>机构(AA_MarketingOrgan)</summary>
    public class MarketingOrganService : IMarketingOrganService, IEntityFindService<MarketingOrganDTO>
    {
        /// <summary>
        /// This FindById also serves IEntityFindService&lt;MarketingOrganDTO&gt;, which the class
        /// implements besides IMarketingOrganService.
        /// </summary>
        public MarketingOrganDTO FindById(object id) { return (MarketingOrganDTO)new DTOPersister().SearchByID(new MarketingOrganDTO(), id); }
        public IList FindList(string selectFields, string where) { return new DTOPersister().Search(new MarketingOrganDTO(), new OqlCommand(selectFields, where)); }
        public void Create(MarketingOrganDTO dto) { ArchiveCode.Create(dto); }
    }

    /// <summary>收发类别(AA_RdStyle)</summary>
    public class RdStyleService : IRdStyleService
    {
        public IList FindList(string selectFields, string where) { return new DTOPersister().Search(new RdStyleDTO(), new OqlCommand(selectFields, where)); }
        public void Create(RdStyleDTO dto) { ArchiveCode.Create(dto); }
    }

    /// <summary>货位(AA_InventoryLocation)</summary>
    public class InvLocationService : IInvLocationService
    {
        public IList FindList(string selectFields, string where) { return new DTOPersister().Search(new InvLocationDTO(), new OqlCommand(selectFields, where)); }
        public void Create(InvLocationDTO dto) { ArchiveCode.Create(dto); }
    }

    /// <summary>往来单位分类(AA_PartnerClass)</summary>
    public class PartnerClassService : IPartnerClassService
    {
        public PartnerClassDTO FindById(object id) { return (PartnerClassDTO)new DTOPersister().SearchByID(new PartnerClassDTO(), id); }
        public IList FindList(string selectFields, string where) { return new DTOPersister().Search(new PartnerClassDTO(), new OqlCommand(selectFields, where)); }
        public void Create(PartnerClassDTO dto) { ArchiveCode.Create(dto); }
    }

    /// <summary>项目分类(AA_ProjectClass)；042 的新增经自定义档案服务(UserDefineArticleService)</summary>
    public class ProjectClassService : IProjectClassService
    {
        public IList FindList(string selectFields, string where) { return new DTOPersister().Search(new ProjectClassDTO(), new OqlCommand(selectFields, where)); }
        /// <summary>
        /// UserDefineArticleService.Create checks codes with its own count query. This Create
        /// instead goes through ArchiveCode and DTOPersister.
        /// </summary>
        public void Create(ProjectClassDTO dto) { ArchiveCode.Create(dto); }
    }

    /// <summary>项目(AA_Project)：其分类(idclass)也作 ProjectClass</summary>
    public class ProjectService : IProjectService
    {
        public IList FindList(string selectFields, string where)
        {
            IList list = new DTOPersister().Search(new ProjectDTO(), new OqlCommand(selectFields, where));
            // Every row gets ProjectClass set to the value of its @class, so a project with a null
            // class gets a null ProjectClass.
            foreach (ProjectDTO dto in list) dto.ProjectClass = dto.@class;
            return list;
        }

        public void Create(ProjectDTO dto) { ArchiveCode.Create(dto); }
    }
}
