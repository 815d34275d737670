/*
 * Service for the points-to-stored-value settings entity. It adds one member type check that
 * builds a new BP per call and forwards the non-generic list unchanged.
 */
using System.Collections.Generic;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Util;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.ME.Interface;
using Ufida.T.ME.BP;
using Ufida.T.ME.DTO;
using Ufida.T.EAP.Domains;


namespace Ufida.T.ME.Service
{
    public class IntegralSteadCashSettingService : BusinessEntityServiceBase<IntegralSteadCashSettingBP, IntegralSteadCashSettingDTO>, IIntegralSteadCashSetting
    {
        /// <summary>
        /// 检查积分转储值设置的会员类别与会员入会设置会员类别中的会员类别是否一致
        /// </summary>
        /// <param name="list"></param>
        public void CheckMemberType(System.Collections.IList list)
        {
            new IntegralSteadCashSettingBP().CheckMemberType(list);
        }
    }
}
