/*
 * Service for points-to-stored-value vouchers. Member change handling and the UMember check go to
 * a fresh IntegralForStorageBP. Both Execute overloads return null without doing any work.
 */
using System.Collections.Generic;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Util;
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;
using Ufida.T.ME.Interface;
using Ufida.T.ME.BP;
using Ufida.T.ME.DTO;
using Ufida.T.EAP.Domains;
using Ufida.T.PRT.Interface;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Data;

namespace Ufida.T.ME.Service
{
    public class IntegralForStorageService : BusinessVoucherServiceBase<IntegralForStorageBP, IntegralForStorageDTO>, IIntegralForStorage
    {
        /// <summary>
        /// 当会员发生更改调用，返回默认的积分转储值单明细
        /// </summary>
        /// <param name="memberIds">会员标识</param>
        public IList<IntegralForStorageDetailDTO> MemberChanged(object memberIds, string voucherDate)
        {
            // memberIds is typed as object, so an id value of any shape passes compile-time checks
            // and is handed on as is.
            return new IntegralForStorageBP().MemberChanged(memberIds, voucherDate);
        }
        /// <summary>
        /// 会员应补单据生成接口
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public ToBeAuditResult Execute(ToBeAuditQuery c)
        {
            // Callers of either Execute overload get null here and must check for it before use.
            return null;
        }

        /// <summary>
        /// 会员驾驶舱缺省导航链接生成接口
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public VoucherQueryResult Execute(VoucherQueryContext c)
        {
            return null;
        }
        public bool UMemberIsIntegralForStorage(string querySql)
        {
            return new IntegralForStorageBP().UMemberIsIntegralForStorage(querySql);
        }
    }
}
