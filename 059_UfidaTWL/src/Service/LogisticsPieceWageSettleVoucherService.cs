/*
 * Exposes the logistics piece-wage settlement voucher operations as a service. Every method except
 * ClearSelectTmsDataCache passes its arguments straight to the inherited Bp, the
 * LogisticsPieceWageSettleVoucherBP bound through the PBCVoucherServiceBase type parameters, and
 * returns its result unchanged. Out parameters such as errMsg are filled by the BP and handed back
 * to the caller. The class holds no state of its own, so any needed call order is decided by the
 * BP.
 */
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Data;
using Ufida.T.SM.VoucherSetting.DTO;
using Ufida.T.WL.DTO;
using Ufida.T.WL.Interface;
using Ufida.T.WL.BP;
using Ufida.T.WL.BE;
using Ufida.T.EAP.Aop;
using Ufida.T.PBC.Service;
using Ufida.T.AA.DTO;

namespace Ufida.T.WL.Service
{
    /// <summary>
    /// 物流劳务结算单 服务层
    /// </summary>
    public class LogisticsPieceWageSettleVoucherService : PBCVoucherServiceBase<LogisticsPieceWageSettleVoucherDTO, LogisticsPieceWageSettleVoucherDetailDTO, LogisticsPieceWageSettleVoucherDataDetailDTO, LogisticsPieceWageSettleVoucherBP, LogisticsPieceWageSettleVoucher>, ILogisticsPieceWageSettleVoucher
	{
        /// <summary>
        /// 获取可重新取价
        /// </summary>
        public Dictionary<string, object> CanReGetLabourPrice(object id)
        {
            // id is typed object and passed without conversion; the BP decides how to read it and
            // which keys the returned dictionary holds.
            return Bp.CanReGetLabourPrice(id);
        }
        /// <summary>
        /// 司机薪资核算规则取价
        /// </summary>
        public bool GetDriverSalaryAccountingRuleSetting(List<SelectForLogisticsPieceWageSettleVoucherDTO> dataDTOList, out string errMsg)
        {
            // The bool result and errMsg both come from the BP call.
            return Bp.GetDriverSalaryAccountingRuleSetting(dataDTOList, out errMsg);
        }
        /// <summary>
        /// 根据配送单取价
        /// </summary>
        public bool GetLabourPrice(List<LogisticsPieceWageSettleVoucherDataDetailDTO> dataDetailDTO, out string errMsg)
        {
            return Bp.GetLabourPrice(dataDetailDTO, out errMsg);
        }

        /// <summary>
        /// Does not touch Bp: it resolves ITMSApiService through ServiceFactory on each call and
        /// asks that service to clear its cached TMS selection data.
        /// </summary>
        public void ClearSelectTmsDataCache()
        {
            ServiceFactory.getService<ITMSApiService>().ClearSelectTmsDataCache();
        }
        /// <summary>
        /// 导入卧标计件结算单
        /// </summary>
        public Dictionary<string, object> ImportVoucher(IList dtos, Dictionary<string, object> param)
        {
            return Bp.ImportVoucher(dtos, param);
        }

        /// <summary>
        /// 透传的方法
        /// </summary>
        public LogisticsPieceWageSettleVoucherDTO GetDTOByDataDetails(LogisticsPieceWageSettleVoucherDTO dto, IList<LogisticsPieceWageSettleVoucherDataDetailDTO> dataDetails, bool IsGetLabourPriceByWLAloneUseLabourPrice = false)
        {
            // The optional flag defaults to false and is forwarded as is, so callers that omit it
            // get the BP's behaviour for false.
            return Bp.GetDTOByDataDetails(dto, dataDetails, IsGetLabourPriceByWLAloneUseLabourPrice);
        }

        /// <summary>
        /// 通过Id获取存货计量单位
        /// </summary>
        /// <param name="id">存货id</param>
        public InventoryDTO GetInventoryUnit(object id)
        {
            return Bp.GetInventoryUnit(id);
        }

        /// <summary>
        /// 通过员工获取部门
        /// </summary>
        /// <param name="personId">员工Id</param>
        public DepartmentDTO GetPersonDepartment(object personId)
        {
            return Bp.GetPersonDepartment(personId);
        }

        public PartnerDTO GetPartnerDTO(object id)
        {
            return Bp.GetPartnerDTO(id);
        }
        /// <summary>
        /// 通用单据查询这张单子的拉单图谱（下推的关系）
        /// </summary>
        /// <param name="relationPosition">图谱位置(源头:0  中间:1  末端:2 )</param>
        public UFTable FindByRelation(object sourceVoucherID, VoucherTypeDTO voucherTypeDto, string selectFields, string unknownParam, int relationPosition)
        {
            // relationPosition follows the documented codes 0, 1 and 2; it is not checked here, so
            // any other value reaches the BP unchanged.
            return Bp.FindByRelation(sourceVoucherID, voucherTypeDto, selectFields, unknownParam, relationPosition);
        }
    }
}
