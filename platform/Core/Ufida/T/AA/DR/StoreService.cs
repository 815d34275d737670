using System.Collections;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DR.Interface;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;
using Ufida.T.Stubs;

namespace Ufida.T.AA.DR
{
    /// <summary>门店档案(AA_DR_Store)：按条件查询、新增（表头）；其余的问题（按ID取、营销机构的客户、POS、云POS、自定义项）由服务替身回答。</summary>
    public class StoreService : IStore, IEntityFindService<StoreDTO>
    {
        private readonly IStore standIn = (IStore)ServiceStandIn.Create(typeof(IStore));

        public StoreDTO FindById(object id) { return standIn.FindById(id); }

        public IList FindList(string selectFields, string where) { return new DTOPersister().Search(new StoreDTO(), new OqlCommand(selectFields, where)); }

        public void Create(StoreDTO dto) { new DTOPersister().Create(dto); }

        public PartnerDTO GetPartnerDTO(object idMarketingOrgan) { return standIn.GetPartnerDTO(idMarketingOrgan); }
        public bool IsUsedPOSCode() { return standIn.IsUsedPOSCode(); }
        public void UnregisterCloudPos(string dsName) { standIn.UnregisterCloudPos(dsName); }
        public string GetUserDefineActiveState() { return standIn.GetUserDefineActiveState(); }
    }
}
