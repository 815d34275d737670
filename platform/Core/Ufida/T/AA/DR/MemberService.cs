using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DR.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Logging;
using Ufida.T.ME.DTO;
using Ufida.T.SM.AccountOption.Interface;

namespace Ufida.T.AA.DR
{
    /// <summary>
    /// The member archive as the member jobs read it: members (AA_DR_Member) found by id, code or OQL, points
    /// details written to AA_DR_MemberIntegralDetails. Partly a stand-in: what belongs to the member module proper
    /// (balances changed from a voucher's SQL pieces, the cloud member service U会员) is only logged here.
    /// </summary>
    public partial class MemberService : IMember
    {
        private static readonly ILog Log = LogManager.GetLogger("MemberService");
        private static readonly NewDTOPersister Persister = new NewDTOPersister();

        /// <summary>The balances are kept in clear here (see DESSecurity).</summary>
        public string DecryptString(string value) { return value; }

        public MemberDTO FindById(object id) { return FindById(null, id); }

        public void Create(MemberDTO dto) { Persister.Create(dto); }

        /// <summary>Whether the account already has members (the IC-card account must be set while it has none).</summary>
        public bool IsHaveMemberOfICCard() { return Convert.ToInt32(Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().findValue("select count(*) from AA_DR_Member")) > 0; }

        /// <summary>The WeChat-marketing app is a purchase: not bought here.</summary>
        public void HandleWeChatMarketingBuyInfo() { throw new Ufida.T.EAP.ErrorInfo.BusinessException("HandleWeChatMarketingBuyInfo: not bought"); }

        public void HandleWeChatMarketingBuyInfoNew() { throw new Ufida.T.EAP.ErrorInfo.BusinessException("HandleWeChatMarketingBuyInfoNew: not bought"); }

        public MemberDTO FindById(string selectedFields, object id)
        {
            return (MemberDTO)Persister.SearchByID(new MemberDTO(), id, new OqlCommand { OPathStr = selectedFields, IncludeAssociation = true });
        }

        public MemberDTO FindByIdNoAuth(object id) { return FindById(id); }

        public MemberDTO FindByCode(string code) { return (MemberDTO)Persister.SearchByCode(new MemberDTO(), code); }

        public IList FindList(string selectedFields, string whereOql)
        {
            return Persister.Search(new MemberDTO(), new OqlCommand(null, whereOql) { OPathStr = selectedFields, IncludeAssociation = true });
        }

        public IList FindListNoAuth(string selectedFields, string whereOql) { return FindList(selectedFields, whereOql); }

        /// <summary>Whether the account's members come from the cloud member service (option ME/UMember).</summary>
        public bool IsEnableUMember()
        {
            return ServiceFactory.getService<IAccountOptionService>().GetAccountInfo("ME", "UMember").Value == "1";
        }

        public bool IsEnableUMemberAndUID(object idMember)
        {
            MemberDTO member = idMember == null ? null : FindById(idMember);
            return IsEnableUMember() && member != null && member.Uid > 0;
        }

        public void ValidateMember(MemberDTO member) { }

        public void AddMemberIntegralDetail(MemberIntegralDetailsDTO detail)
        {
            detail.DTOStatus = DTOStatus.New;
            Persister.Create(detail);
        }

        public void DeducteIntegralDetailsDTOs(List<MemberIntegralDetailsDTO> details, bool isDeduct) { Log.Info("DeducteIntegralDetailsDTOs " + details.Count + " (not applied here)"); }

        public void UpLoadIntegralDetailsDTOs(List<MemberIntegralDetailsDTO> details) { Log.Info("UpLoadIntegralDetailsDTOs " + details.Count + " (no cloud member service here)"); }

        public void DeleteMemberIntergralDetail(EnumItem itemType, string code) { Log.Info("DeleteMemberIntergralDetail " + code + " (not applied here)"); }

        public void UpdateMemberForMemberRelate<T>(ParameterDTOByMember parameter, T dto) { Log.Info("UpdateMemberForMemberRelate " + typeof(T).Name + " (not applied here)"); }

        public void DeleteMemberForMemberRelate(ParameterDTOByMember parameter) { Log.Info("DeleteMemberForMemberRelate (not applied here)"); }

        public void DownLoadMemberDTO(string key, string value, string operation) { Log.Info("DownLoadMemberDTO " + value + " (no cloud member service here)"); }

        public Dictionary<IList<MemberStorageDTO>, int> DownLoadMemberStorage(DateTime beginTime, DateTime endTime, int site) { return new Dictionary<IList<MemberStorageDTO>, int>(); }

        public Dictionary<IList<MemberStorageDTO>, int> DownLoadMemberStorage(string uid) { return new Dictionary<IList<MemberStorageDTO>, int>(); }
    }
}
