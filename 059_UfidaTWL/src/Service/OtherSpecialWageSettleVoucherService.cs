/*
 * Serves the other special wage settlement vouchers, reusing the logistics piece-wage DTO types
 * but bound to OtherSpecialWageSettleVoucherBP and the OtherSpecialWageSettleVoucher entity. Each
 * of its three methods forwards its arguments to the inherited Bp and returns the result
 * unchanged, so conversion, import and relation lookup behaviour all live in that BP.
 */
using System.Collections.Generic;
using Ufida.T.PBC.Service;
using Ufida.T.WL.BE;
using Ufida.T.WL.BP;
using Ufida.T.WL.DTO;
using Ufida.T.WL.Interface;
using Ufida.T.BAP.Base;
using Ufida.T.SM.VoucherSetting.DTO;
using System.Collections;
using Ufida.T.EAP.Data;

namespace Ufida.T.WL.Service
{
    /// <summary>
    /// 物流其他劳务
    /// </summary>
    public class OtherSpecialWageSettleVoucherService : PBCVoucherServiceBase<LogisticsPieceWageSettleVoucherDTO, LogisticsPieceWageSettleVoucherDetailDTO, LogisticsPieceWageSettleVoucherDataDetailDTO, OtherSpecialWageSettleVoucherBP, OtherSpecialWageSettleVoucher>, IOtherSpecialWageSettleVoucher
    {
        /// <summary>
        /// 通过来源单据表体IDs从源头找到来源单据
        /// </summary>
        public LogisticsPieceWageSettleVoucherDTO ConvertFromSourceVoucherDetailIds(LogisticsPieceWageSettleVoucherDTO previousDTO, VoucherTypeDTO sourceVoucherType, IList<object> sourceDetailIds, Dictionary<string, object> parameters)
        {
            // previousDTO and parameters travel with the source detail ids; the returned DTO is
            // whatever the BP builds from them.
            return Bp.ConvertFromSourceVoucherDetailIds(previousDTO, sourceVoucherType, sourceDetailIds, parameters);
        }

        /// <summary>
        /// 其他特殊类型计件单导入
        /// </summary>
        public Dictionary<string, object> ImportVoucher(IList dtos, Dictionary<string, object> param)
        {
            // dtos is a non-generic IList, so element types are not checked at compile time.
            return Bp.ImportVoucher(dtos, param);
        }

        /// <summary>
        /// 通用单据查询这张单子的拉单图谱（下推的关系）
        /// </summary>
        /// <param name="relationPosition">图谱位置(源头:0  中间:1  末端:2 )</param>
        public UFTable FindByRelation(object sourceVoucherID, VoucherTypeDTO voucherTypeDto, string selectFields, string unknownParam, int relationPosition)
        {
            // Same relation-graph query as the piece-wage service, but answered by this service's
            // own BP; relationPosition is passed without checking.
            return Bp.FindByRelation(sourceVoucherID, voucherTypeDto, selectFields, unknownParam, relationPosition);
        }
    }
}
