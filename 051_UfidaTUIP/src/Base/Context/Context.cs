/*
 * Builds a read-only snapshot of the current account set's options and exposes it through a
 * context object that can be serialized to JSON. AccountInfo does all its work in its constructor.
 * It finds the opening date from the enable year and period, then reads each flag through
 * GetAccValue into a private field. Each matching property returns that field unchanged.
 * ContextBase creates one AccountInfo and an empty item dictionary when constructed, so every new
 * context repeats the service lookups. ReportContext adds nothing to the base.
 */
using System;
using System.Collections.Generic;
using Ufida.T.SM.PeriodSetting.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.UIP.Util;

namespace Ufida.T.UIP.Base.Context
{
    /// <summary>
    /// Values are fixed once the constructor returns, because the properties only read fields. A
    /// later change to the account options is seen only by a newly built instance.
    /// </summary>
    public class AccountInfo
    {
        #region 账套信息

        private DateTime openDate;
        private bool hasMultiCurrency;
        private bool hasSAProcessMerge;
        private bool hasPUProcessMerge;
        private bool hasInvLocationManage;
        private bool hasShelfLifeManage;
        private bool hasBatchCodeManage;
        private bool hasPartnerClassified;
        private bool hasInventoryClassified;
        private bool hasOverAvailableQuantity;
        private bool hasSALowestSalePriceControl;
        private bool hasPUHighestPurchasePriceControl;
        private bool hasDeliveryAuto2Stock;
        private bool hasArrivalAuto2Stock;
        private bool hasBatchWithPriceMode;
        private int priceMode;

        /// <summary>
        /// 账套启用日期
        /// </summary>
        public DateTime OpenDate
        {
            get { return this.openDate; }
        }

        /// <summary>
        /// 是否多币制
        /// </summary>
        public bool HasMultiCurrency
        {
            get { return this.hasMultiCurrency; }
        }

        /// <summary>
        /// 是否销售不启用流程
        /// </summary>
        public bool HasSAProcessMerge
        {
            get { return this.hasSAProcessMerge; }
        }

        /// <summary>
        /// 是否采购不启用流程
        /// </summary>
        public bool HasPUProcessMerge
        {
            get { return this.hasPUProcessMerge; }
        }

        /// <summary>
        /// 是否启用货位管理
        /// </summary>
        public bool HasInvLocationManage
        {
            get { return this.hasInvLocationManage; }
        }

        /// <summary>
        /// 是否启用保质期管理
        /// </summary>
        public bool HasShelfLifeManage
        {
            get { return this.hasShelfLifeManage; }
        }

        /// <summary>
        /// 是否启用批号管理
        /// </summary>
        public bool HasBatchCodeManage
        {
            get { return this.hasBatchCodeManage; }
        }

        /// <summary>
        /// 是否客商分类
        /// </summary>
        public bool HasPartnerClassified
        {
            get { return this.hasPartnerClassified; }
        }

        /// <summary>
        /// 是否存货分类
        /// </summary>
        public bool HasInventoryClassified
        {
            get { return this.hasInventoryClassified; }
        }
        
        /// <summary>
        /// 允许超可用量出库
        /// </summary>
        public bool HasOverAvailableQuantity
        {
            get { return this.hasOverAvailableQuantity; }
        }

        /// <summary>
        /// 是否控制最低售价控制
        /// </summary>
        public bool HasSALowestSalePriceControl
        {
            get { return this.hasSALowestSalePriceControl; }
        }
        private bool HasPUHighestPurchasePriceControl
        {
            get { return this.hasPUHighestPurchasePriceControl; }
        }

        /// <summary>
        /// 是否发货单自动生成销售出库单
        /// </summary>
        public bool HasDeliveryAuto2Stock
        {
            get { return this.hasDeliveryAuto2Stock; }
        }
        /// <summary>
        /// 是否到货单自动生成采购入库单
        /// </summary>
        public bool HasArrivalAuto2Stock
        {
            get { return this.hasArrivalAuto2Stock; }
        }

     
        /// <summary>
        /// 是否要过虑批次带价格模式存货
        /// </summary>
        public bool HasBatchWithPriceMode
        {
            get { return this.hasBatchWithPriceMode; }
        }

        /// <summary>
        ///当前账套的计价方式编码
        /// </summary>
        public int PriceMode
        {
            get { return this.priceMode; }
        }

        /// <summary>
        /// Shared by GetAccValue and the PriceMode lookup. Field initializers run before the
        /// constructor body, so this service is already assigned when the constructor starts
        /// calling GetAccValue.
        /// </summary>
        Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo accInfoService = ServiceFactory.getService<Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo>();

        IPeriodService period = ServiceFactory.getService<IPeriodService>();

        public AccountInfo()
        {
            IAccountOptionService accOptionService = ServiceFactory.getService<IAccountOptionService>();
            IPeriodService perSvc = ServiceFactory.getService<IPeriodService>();
            // The enable year and period come back as text and are parsed here. A value that is
            // not an integer makes int.Parse throw, and no AccountInfo is created.
            int accYear = int.Parse(accOptionService.GetAccountInfo("", "EnableYear").Value);
            int accPeriod = int.Parse(accOptionService.GetAccountInfo("", "EnablePeriod").Value);
            SM.PeriodSetting.DTO.PeriodDTO period = null;
            // The period arrives through the out parameter. When it comes back null, openDate
            // keeps default(DateTime), which is DateTime.MinValue.
            perSvc.GetPeriodInfo(accYear, accPeriod, out period);
            if (period != null)
            {
                this.openDate = period.BeginDate;
            }
            this.hasMultiCurrency = this.GetAccValue("UA", "IsMultiCurrency");
            // The workflow options are inverted. A value of "1" (workflow on) makes the merge flag
            // false, and any other value makes it true.
            this.hasSAProcessMerge = !this.GetAccValue("SA", "SAWorkflow");
            this.hasPUProcessMerge = !this.GetAccValue("PU", "PUWorkflow");
            this.hasInvLocationManage = this.GetAccValue("UA", "IsInvLocationManage");
            this.hasShelfLifeManage = this.GetAccValue("UA", "IsQualityPeriodManage");
            this.hasBatchCodeManage = this.GetAccValue("UA", "IsBatchNumberManage");
            this.hasPartnerClassified = this.GetAccValue("AA", "IsPartnerClass");
            this.hasInventoryClassified = this.GetAccValue("AA", "IsInventoryClass");
            this.hasOverAvailableQuantity = this.GetAccValue("ST", "IsExceedingAvilableOutStock");
            this.hasSALowestSalePriceControl = this.GetAccValue("SA", "IsLowestSalePriceControl");
            this.hasPUHighestPurchasePriceControl = this.GetAccValue("PU", "IsHighestPurchasePriceControl");
            this.hasDeliveryAuto2Stock = this.GetAccValue("SA", "IsDeliveryOrderAutoStockOrder");
            this.hasArrivalAuto2Stock = this.GetAccValue("PU", "IsPurchaseOrderAutoStockOrder");
            // Uses an empty module name, as the enable year and period lookups do.
            this.hasBatchWithPriceMode = this.GetAccValue("", "IsBatchNumberWithPriceMode");
            // The pricing method code is parsed as an integer instead of being compared with "1".
            // As with the year, a non-numeric value throws.
            this.priceMode = int.Parse(((SM.AccountInfo.DTO.AccInformationDTO)accInfoService.GetAccountInfo("ST", "PriceMode")).Value);
        }

        /// <summary>
        /// Treats an option as on only when its text is exactly "1". For example, "1" gives true,
        /// while "0", "true" or " 1" give false. The service result is cast to AccInformationDTO,
        /// so a result of another type throws InvalidCastException.
        /// </summary>
        private bool GetAccValue(string module, string name)
        {
            if (((SM.AccountInfo.DTO.AccInformationDTO)accInfoService.GetAccountInfo(module, name)).Value == "1")
            {
                return true;
            }
            return false;
        }

        #endregion
    }
    /// <summary>
    /// Holds one AccountInfo built at construction plus a string-keyed bag of extra values, and
    /// turns the whole object into JSON.
    /// </summary>
    public abstract class ContextBase
    {
        private AccountInfo account;
        /// <summary>
        /// Web上下文对意项
        /// </summary>
        private Dictionary<string, object> contextItems;
        public AccountInfo Account
        {
            get { return this.account; }
        }
        /// <summary>
        /// 获取服务端上下文变量对象集合
        /// </summary>
        public Dictionary<string, object> ContextItems
        {
            get { return this.contextItems; }
        }
        /// <summary>
        /// Building any context builds an AccountInfo, so a failure while reading account options
        /// surfaces from this constructor.
        /// </summary>
        public ContextBase()
        {
            this.account = new AccountInfo();
            this.contextItems = new Dictionary<string, object>();
        }
        /// <summary>
        /// 为Context添加的键值对
        /// </summary>
        /// <param name="key">字段名，全部大写</param>
        /// <param name="item"></param>
        public void AddContextInfo(string key, object item)
        {
            // Dictionary.Add throws ArgumentException when the key is already present, so each key
            // can be added only once per context. A null key throws ArgumentNullException.
            this.contextItems.Add(key, item);
        }
        public string ToJson()
        {
            // Serializes this object itself, so the output carries whatever JsonHelper emits for
            // the public Account and ContextItems properties. Values placed in ContextItems must
            // be serializable by it.
            return JsonHelper.Serialize(this);
        }
    }
    public class ReportContext : ContextBase
    {

    }
}
