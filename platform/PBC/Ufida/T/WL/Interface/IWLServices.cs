/*
 * Service contracts for the logistics piece-wage area. They cover the driver wage voucher (WL10)
 * and the other-wage voucher (WL20), the dimension-matched driver salary rules and warehousing
 * logistics labour prices, TMS delivery piece data, and a mobile query service. Both voucher
 * contracts extend the common voucher service typed on LogisticsPieceWageSettleVoucherDTO, so the
 * two vouchers share one DTO. The WL10 rule, pricing, grouping and lookup members have the same
 * signatures as the public methods of LogisticsPieceWageSettleVoucherBP.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Data;
using Ufida.T.PBC.DTO;
using Ufida.T.PBC.Interface;
using Ufida.T.SM.VoucherSetting.DTO;
using Ufida.T.WL.DTO;

namespace Ufida.T.WL.Interface
{
    /// <summary>司机工资核算单（WL10）服务</summary>
    public interface ILogisticsPieceWageSettleVoucher : IPBCVoucherService<LogisticsPieceWageSettleVoucherDTO>
    {
        Dictionary<string, object> CanReGetLabourPrice(object id);
        /// <summary>
        /// Results come back through both the return value and errMsg. In the BP method of the same
        /// signature, false means no row matched.
        /// </summary>
        bool GetDriverSalaryAccountingRuleSetting(List<SelectForLogisticsPieceWageSettleVoucherDTO> dataDTOList, out string errMsg);
        /// <summary>
        /// In the BP method of the same signature, false means at least one row got no price, and
        /// errMsg lists those rows.
        /// </summary>
        bool GetLabourPrice(List<LogisticsPieceWageSettleVoucherDataDetailDTO> dataDetailDTO, out string errMsg);
        void ClearSelectTmsDataCache();
        Dictionary<string, object> ImportVoucher(IList dtos, Dictionary<string, object> param);
        /// <summary>
        /// Callers typed as this interface get the default false from here, not from the
        /// implementing class.
        /// </summary>
        LogisticsPieceWageSettleVoucherDTO GetDTOByDataDetails(LogisticsPieceWageSettleVoucherDTO dto, IList<LogisticsPieceWageSettleVoucherDataDetailDTO> dataDetails, bool IsGetLabourPriceByWLAloneUseLabourPrice = false);
        InventoryDTO GetInventoryUnit(object id);
        DepartmentDTO GetPersonDepartment(object personId);
        PartnerDTO GetPartnerDTO(object id);
        /// <summary>
        /// WL20 declares this same lookup of related vouchers.
        /// </summary>
        UFTable FindByRelation(object sourceVoucherID, VoucherTypeDTO voucherTypeDto, string selectFields, string unknownParam, int relationPosition);
    }

    /// <summary>其他工资核算单（WL20）服务</summary>
    public interface IOtherSpecialWageSettleVoucher : IPBCVoucherService<LogisticsPieceWageSettleVoucherDTO>
    {
        /// <summary>
        /// Same signature as
        /// IOtherSpecialWageSettleVoucherConvertCompiler.ConvertFromSourceVoucherDetailIds.
        /// </summary>
        LogisticsPieceWageSettleVoucherDTO ConvertFromSourceVoucherDetailIds(LogisticsPieceWageSettleVoucherDTO previousDTO, VoucherTypeDTO sourceVoucherType, IList<object> sourceDetailIds, Dictionary<string, object> parameters);
        Dictionary<string, object> ImportVoucher(IList dtos, Dictionary<string, object> param);
        UFTable FindByRelation(object sourceVoucherID, VoucherTypeDTO voucherTypeDto, string selectFields, string unknownParam, int relationPosition);
    }

    /// <summary>司机工资核算规则设置服务</summary>
    public interface IDriverSalaryAccountingRuleSetting : IScoreMatchingRuleSetting<DriverSalaryAccountingRuleSettingDTO, DriverSalaryAccountingRuleSettingWeiDuList>
    {
        IList GetDTOList(string whereOql);
        UFTable GetMessageTable(string selectFields, string whereOql);
    }

    /// <summary>仓储物流工价设置服务</summary>
    public interface IWarehousingLogisticsPriceSetting : IScoreMatchingRuleSetting<WarehousingLogisticsPriceSettingDTO, WarehousingLogisticsPriceSettingWeiDuList>
    {
        IList GetDTOList(string whereOql);
        UFTable GetMessageTable(string selectFields, string whereOql);
        void Receive(object[] paras);
    }

    /// <summary>TMS 配送计件数据的拉取、回写与测算</summary>
    public interface ITMSApiService
    {
        IList<SelectForLogisticsPieceWageSettleVoucherDTO> GetLogisticsPieceDetail(TmsGetWLDetailRequestEntity param);
        IList<TmsUpdateStatusResponseEntity> UpdateLogisticsPieceState(TmsUpdateStatusRequestEntity param);
        /// <summary>
        /// Takes the selected TMS source ids as strings, where the voucher conversion takes object
        /// ids.
        /// </summary>
        LogisticsPieceWageSettleVoucherDTO ConvertFromTmsSourceDataDetailIds(LogisticsPieceWageSettleVoucherDTO dto, IList<string> selectSourceIds);
        /// <summary>
        /// The WL10 voucher service also declares this cache clear.
        /// </summary>
        void ClearSelectTmsDataCache();
        /// <summary>
        /// Takes the data as a string and answers with a string.
        /// </summary>
        string BudgetLogisticsSalaryByTmsData(string budgetDataStr);
    }

    /// <summary>移动端（微信）物流计件工资查询</summary>
    public interface IMBWLWeiXinService
    {
        MbPBCWinXinResponseEntity QueryWLDetail(string Param);
        MbPBCWinXinResponseEntity QueryWLDataDetail(string Param);
    }
}
