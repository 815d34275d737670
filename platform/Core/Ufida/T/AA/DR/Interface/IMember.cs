/*
 * Declares the member archive contract. It covers lookups by id, code or OQL text, each with a
 * NoAuth variant. It adds, deducts and removes points details. It changes member balances when a
 * voucher is audited and reverses them when it is unaudited. It also checks and downloads from the
 * cloud member service.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.ME.DTO;

namespace Ufida.T.AA.DR.Interface
{
    /// <summary>The member archive service (the DR module; not in the repo).</summary>
    public partial interface IMember
    {
        /// <summary>
        /// MemberService returns the value unchanged.
        /// </summary>
        string DecryptString(string value);
        MemberDTO FindById(object id);
        void Create(MemberDTO dto);
        bool IsHaveMemberOfICCard();
        /// <summary>
        /// In MemberService both of these purchase checks throw a BusinessException.
        /// </summary>
        void HandleWeChatMarketingBuyInfo();
        void HandleWeChatMarketingBuyInfoNew();
        MemberDTO FindById(string selectedFields, object id);
        MemberDTO FindByIdNoAuth(object id);
        MemberDTO FindByCode(string code);
        IList FindList(string selectedFields, string whereOql);
        IList FindListNoAuth(string selectedFields, string whereOql);
        bool IsEnableUMember();
        bool IsEnableUMemberAndUID(object idMember);
        void ValidateMember(MemberDTO member);
        void AddMemberIntegralDetail(MemberIntegralDetailsDTO detail);
        /// <summary>
        /// In MemberService, isDeduct false applies the exact opposite of the change that true
        /// makes, so a deduct followed by a non-deduct of the same details cancels out.
        /// </summary>
        void DeducteIntegralDetailsDTOs(List<MemberIntegralDetailsDTO> details, bool isDeduct);
        void UpLoadIntegralDetailsDTOs(List<MemberIntegralDetailsDTO> details);
        void DeleteMemberIntergralDetail(Ufida.T.EAP.Domains.EnumItem itemType, string code);
        void UpdateMemberForMemberRelate<T>(ParameterDTOByMember parameter, T dto);
        void DeleteMemberForMemberRelate(ParameterDTOByMember parameter);
        void DownLoadMemberDTO(string key, string value, string operation);
        Dictionary<IList<MemberStorageDTO>, int> DownLoadMemberStorage(DateTime beginTime, DateTime endTime, int site);
        Dictionary<IList<MemberStorageDTO>, int> DownLoadMemberStorage(string uid);
    }
}
