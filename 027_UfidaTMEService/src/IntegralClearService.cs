/*
 * Service for clearing member points. Both methods return nothing and hand their arguments to Bp:
 * one acts on an explicit array of selected ids, the other on a search style instead of ids.
 */
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Util;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.ME.Interface;
using Ufida.T.ME.BP;
using Ufida.T.ME.DTO;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.QueryExt.DTO;


namespace Ufida.T.ME.Service
{
    public class IntegralClearService : BusinessEntityServiceBase<IntegralClearBP, IntegralClearDTO>, IIntegralClear
    {
        /// <summary>
        /// 积分清除
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="dto"></param>
        public void IntegralClear(string[] ids, IntegralClearDTO dto)
        {
            Bp.IntegralClear(ids, dto);
        }
        /// <summary>
        /// 积分清除处理所有数据
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="searchStyle"></param>
        public void IntegralClearAllQuery(IntegralClearDTO dto, SearchStyle searchStyle)
        {
            // There is no id array here, so the set of records is whatever Bp derives from
            // searchStyle.
            Bp.IntegralClearAllQuery(dto, searchStyle);
        }
    }
}
