/*
 * Defines serializable shapes exchanged with the TMS interface and with a budget service, plus a
 * price-setting WeiDu list that writes its dimensions into batch-insert log lines.
 * TmsResponseEntity<T> carries a success flag, error details and a payload of type T.
 * DataEntity<T> describes one page of rows. Status updates send one status code with a list of ids
 * and get per-id results back. Apart from the log method these types hold no logic, and nullable
 * members stay null when no value is supplied.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.WL.DTO
{
    #region TMS接口实体


    /// <summary>
    /// TMS接口返回实体
    /// </summary>
    [Serializable]
    public class TmsResponseEntity<T>
    {
        /// <summary>
        /// success, errorCode and errorMsg describe the outcome of the call; data holds the payload
        /// typed by T.
        /// </summary>
        public bool success { get; set; }
        public string errorCode { get; set; }
        public string errorMsg { get; set; }
        public T data { get; set; }
    }

    /// <summary>
    /// TMS获取物流凭证明细查询条件
    /// </summary>
    [Serializable]
    public class TmsGetWLDetailRequestEntity
    {
        /// <summary>
        /// Paging values are nullable, so page number and size can be left unset rather than sent
        /// as zero.
        /// </summary>
        public long? pageNo { get; set; }
        public long? pageSize { get; set; }
        public string refVoucherCode { get; set; }
        /// <summary>
        /// The id filters here are int lists, while the detail rows carry long? ids.
        /// </summary>
        public List<int> custVendorIds { get; set; }
        public List<int> employeeIds { get; set; }
        public List<int> vehicleIds { get; set; }
        public List<int> productIds { get; set; }
        public List<int> productCategorys { get; set; }

        /// <summary>
        /// Signed dates and reference business dates come as begin and end pairs, and each bound is
        /// nullable on its own.
        /// </summary>
        public DateTime? signedBeginDate { get; set; }
        public DateTime? signedEndDate { get; set; }

        public DateTime? refBizBeginDate { get; set; }
        public DateTime? refBizEndDate { get; set; }

        /// <summary>
        /// Reason and logistics status filters are lists of string codes, while the salary
        /// accounting status is a single string.
        /// </summary>
        public List<string> signedResasons { get; set; }
        public List<string> logisticsStatusEnums { get; set; }

        public string salaryAccountingStatusEnum { get; set; }

    }

    /// <summary>
    /// 接口返回数据实体DataEntity
    /// </summary>
    [Serializable]
    public class DataEntity<T>
    {
        /// <summary>
        /// Paging metadata is nullable; the rows of type T are in
        /// distributionPieceworkDetaiDtolList.
        /// </summary>
        public long? totalCount { get; set; }
        public long? totalPage { get; set; }
        public long? currentPage { get; set; }
        public long? pageSize { get; set; }
        public List<T> distributionPieceworkDetaiDtolList { get; set; }
    }

    /// <summary>
    /// TMS派车单(客户)计价数据明细体
    /// </summary>
    [Serializable]
    public class TmsPieceworkDataDetailEntity : Ufida.T.EAP.Domains.DTO
    {

        /// <summary>
        /// One piecework detail row. Ids are long? and quantities decimal?, so a missing value
        /// stays null instead of 0.
        /// </summary>
        public long? employeeId { get; set; }
        public long? vehicleId { get; set; }
        public DateTime? signedDate { get; set; }
        public long? distributioId { get; set; }
        public string code { get; set; }
        /// <summary>
        /// This string code sits beside vehicleSourceEnumObj, an EnumItem; the two are separate
        /// properties with no link in this class.
        /// </summary>
        public string vehicleSourceEnum { get; set; }
        public EnumItem vehicleSourceEnumObj { get; set; }
        public FreeItemobj freeItem { get; set; }
        public long? shipmentVehicleDetailId { get; set; }
        public long? distributionSignRecordId { get; set; }
        public string dataSourceEnum { get; set; }
        public string refBoName { get; set; }
        public long? refVoucherId { get; set; }
        public long? refVoucherDetailId { get; set; }
        public string refVoucherCode { get; set; }
        public DateTime? refBizDate { get; set; }
        public long? productId { get; set; }
        public long? productSpecId { get; set; }
        public long? inventoryLotId { get; set; }
        public long? custVendorId { get; set; }
        /// <summary>
        /// Base and aux quantities come in pairs, each with its own unit id.
        /// </summary>
        public decimal? baseQty { get; set; }
        public long? baseUomId { get; set; }
        public decimal? auxQty { get; set; }
        public long? auxUomId { get; set; }

        /// <summary>
        /// 主签收数量
        /// </summary>
        public decimal? baseSignedQty { get; set; }
        /// <summary>
        /// 辅签收数量
        /// </summary>
        public decimal? auxSignedQty { get; set; }

        /// <summary>
        /// 主未签收数量
        /// </summary>
        public decimal? baseUnsignedQty { get; set; }
        /// <summary>
        /// 辅未签收数量
        /// </summary>
        public decimal? auxUnsignedQty { get; set; }

        /// <summary>
        /// 签收状态原因
        /// </summary>
        public string signedResasonEnum { get; set; }
        /// <summary>
        /// Reason, salary status and logistics status are kept as strings; only the reason also has
        /// an EnumItem form.
        /// </summary>
        public EnumItem signedResasonEnumObj { get; set; }
        public string salaryAccountingStatusEnum { get; set; }
        public string logisticsStatusEnum { get; set; }
        public decimal? preCommissionAmount { get; set; }

        public long? id { get; set; }
        public long? transUomId { get; set; }
        public long? trans2UomId { get; set; }
        /// <summary>
        /// A second set of signed and unsigned quantities, numbered 1 and 2, each with its own unit
        /// id and separate from the base and aux fields above.
        /// </summary>
        public decimal? signedQty { get; set; }
        public decimal? signed2Qty { get; set; }
        public long? unsignedUomId { get; set; }
        public long? unsigned2UomId { get; set; }
        public decimal? unsignedQty { get; set; }
        public decimal? unsigned2Qty { get; set; }
        /// <summary>
        /// Version, creator, updater, tenant and edit flag values are carried as row metadata.
        /// </summary>
        public long? versionNo { get; set; }
        public long? createdUserId { get; set; }
        public DateTime? createdStamp { get; set; }
        public long? lastUpdatedUserId { get; set; }
        public DateTime? lastUpdatedStamp { get; set; }
        public long? tenantId { get; set; }
        public string editFlag { get; set; }
    }

    [Serializable]
    public class FreeItemobj
    {
        /// <summary>
        /// Ten EnumItem slots, freeItem0 to freeItem9, with no logic tying them together.
        /// </summary>
        public EnumItem freeItem0 { get; set; }
        public EnumItem freeItem1 { get; set; }
        public EnumItem freeItem2 { get; set; }
        public EnumItem freeItem3 { get; set; }
        public EnumItem freeItem4 { get; set; }
        public EnumItem freeItem5 { get; set; }
        public EnumItem freeItem6 { get; set; }
        public EnumItem freeItem7 { get; set; }
        public EnumItem freeItem8 { get; set; }
        public EnumItem freeItem9 { get; set; }
    }

    [Serializable]
    public class TmsUpdateStatusRequestEntity
    {
        /// <summary>
        /// One status code is sent together with the ids list. The ids are List&lt;object&gt;, so
        /// ids of any type fit.
        /// </summary>
        public string salaryAccountingStatusEnum { get; set; }
        public List<object> ids { get; set; }
    }

    [Serializable]
    public class TmsUpdateStatusResponseEntity
    {
        /// <summary>
        /// Result for a single id, with its own success flag and error fields.
        /// </summary>
        public object id { get; set; }
        public bool success { get; set; }
        public string errorCode { get; set; }
        public string errorMsg { get; set; }
    }





    #endregion

    #region 预算系统接口实体
    [Serializable]
    public class BudgetLogisticsSalaryResponseEntity
    {
        /// <summary>
        /// SourceData is typed object; the salary figures are in ResultData.
        /// </summary>
        public object SourceData { get; set; }

        public bool Success { get; set; }

        public string ErrorCode { get; set; }

        public string ErrorMsg { get; set; }

        public BudgetSalaryData ResultData { get; set; }
    }

    [Serializable]
    public class BudgetSalaryData
    {
        /// <summary>
        /// 物流工资金额
        /// </summary>
        public decimal? Amount { get; set; }
        /// <summary>
        /// 计件数量
        /// </summary>
        public decimal? PieceQuantity { get; set; }
        /// <summary>
        /// 工价
        /// </summary>
        public decimal? LabourPrice { get; set; }
        /// <summary>
        /// 计量单位
        /// </summary>
        public string CountWeight { get; set; }

        /// <summary>
        /// Unlike the nullable decimals above, the quantities and unit ids below are typed object.
        /// </summary>
        public object SignedQuantity { get; set; }

        public object PieceworkUomId { get; set; }

        public object AbnormalSignedQuantity { get; set; }

        public object AbnormalPieceworkUomId { get; set; }
    }
    #endregion




    #region 原未启用预算基础设置
    [Serializable]
    public class WarehousingLogisticsPriceSettingWeiDuList : Ufida.T.PBC.DTO.PriceSettingWeiDuList
    {
        /// <summary>
        /// Dimension values are strings that default to empty, so an unset one adds only its label
        /// to a log line.
        /// </summary>
        public string IdDepartment = string.Empty;

        public string IdPerson = string.Empty;

        public string IdInventoryClass = string.Empty;

        public string IdInventory = string.Empty;

        public string IdUnit = string.Empty;

        public string PieceWorkRoleType = string.Empty;

        public string TruckSource = string.Empty;

        public string IdCustomerClass = string.Empty;

        public string IdCustomer = string.Empty;

        public string IdCustomerDistrict = string.Empty;

        public string ReceiveMode = string.Empty;

        public string CustomerPricePresetDimension = string.Empty;

        /// <summary>
        /// Appends labelled lines for the inventory, department, person, vehicle source and
        /// customer dimensions after the inherited lines, in this fixed order.
        /// </summary>
        public override IList<string> MakeBatchInsertLogStringList()
        {
            var detailList = base.MakeBatchInsertLogStringList();
            detailList.Add("存货分类id：" + IdInventoryClass);
            detailList.Add("存货id：" + IdInventory);
            detailList.Add("部门id：" + IdDepartment);
            detailList.Add("员工id：" + IdPerson);
            detailList.Add("车辆来源id：" + TruckSource);
            detailList.Add("客户分类id：" + IdCustomerClass);
            detailList.Add("客户id：" + IdCustomer);
            detailList.Add("客户地区id：" + IdCustomerDistrict);
            detailList.Add("收货方式id：" + ReceiveMode);
            detailList.Add("客户工价预置维度：" + CustomerPricePresetDimension);
            return detailList;
        }
    }
    #endregion
}
