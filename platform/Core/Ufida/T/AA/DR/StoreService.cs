using System;
using System.Collections;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DR.Interface;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;
using Ufida.T.Stubs;

namespace Ufida.T.AA.DR
{
    /// <summary>门店档案(AA_DR_Store)：按ID取（没有这一门店为 null）、按条件查询、新增（表头）；收银机(AA_DR_Store_Pos)是否有在用的；其余的问题（营销机构的客户、云POS、自定义项）由服务替身回答。</summary>
    public class StoreService : IStore, IEntityFindService<StoreDTO>
    {
        private readonly IStore standIn = (IStore)ServiceStandIn.Create(typeof(IStore));

        public StoreDTO FindById(object id) { return (StoreDTO)new DTOPersister().SearchByID(new StoreDTO(), id); }

        public IList FindList(string selectFields, string where) { return new DTOPersister().Search(new StoreDTO(), new OqlCommand(selectFields, where)); }

        public void Create(StoreDTO dto) { new DTOPersister().Create(dto); }

        public PartnerDTO GetPartnerDTO(object idMarketingOrgan) { return standIn.GetPartnerDTO(idMarketingOrgan); }
        public bool IsUsedPOSCode() { return Convert.ToInt32(DBSessionFactory.getDBSession().findValue("select count(*) from AA_DR_Store_Pos where isused=1")) > 0; }
        public void UnregisterCloudPos(string dsName) { standIn.UnregisterCloudPos(dsName); }
        public string GetUserDefineActiveState() { return standIn.GetUserDefineActiveState(); }
    }
}
