/*
 * Reads the account's settings once, at construction, into read-only properties. The opening date
 * comes from the period service, using the enabled year and period, and each boolean comes from
 * one module option through GetAccValue. Nothing is read again afterwards, so an instance reflects
 * the options as they stood when it was built. Every construction makes a round of service calls,
 * and a failing service or an unparsable value throws out of the constructor.
 */
using System;

namespace Ufida.T.UIP.Base.Context
{
    using Ufida.T.EAP.Aop;
    using Ufida.T.EAP.CommonInterface.SystemManagement;
    using Ufida.T.SM.AccountOption.Interface;
    using Ufida.T.SM.PeriodSetting.DTO;
    using Ufida.T.SM.PeriodSetting.Interface;

    public class AccountInfo
    {
        public AccountInfo()
        {
            IAccountOptionService service = ServiceFactory.getService<IAccountOptionService>();
            IPeriodService periodService = ServiceFactory.getService<IPeriodService>();

            // The year and period options are read through the option service with an empty module
            // name and must parse as integers; a non-numeric value makes int.Parse throw a
            // FormatException.
            int fiscalYear = int.Parse(service.GetAccountInfo("", "EnableYear").Value);
            int enabledPeriod = int.Parse(service.GetAccountInfo("", "EnablePeriod").Value);
            PeriodDTO time = null;
            periodService.GetPeriodInfo(fiscalYear, enabledPeriod, out time);
            // When the period service gives no period, openDate keeps DateTime's default value.
            if (time != null)
            {
                openDate = time.BeginDate;
            }

            hasMultiCurrency = GetAccValue("UA", "IsMultiCurrency");
            // Both merge flags are the negation of the workflow option: a workflow value of "1"
            // gives false, and any other value gives true.
            hasSAProcessMerge = !GetAccValue("SA", "SAWorkflow");
            hasPUProcessMerge = !GetAccValue("PU", "PUWorkflow");
            hasInvLocationManage = GetAccValue("UA", "IsInvLocationManage");
            hasShelfLifeManage = GetAccValue("UA", "IsQualityPeriodManage");
            hasBatchCodeManage = GetAccValue("UA", "IsBatchNumberManage");
            hasPartnerClassified = GetAccValue("AA", "IsPartnerClass");
            hasInventoryClassified = GetAccValue("AA", "IsInventoryClass");
            hasOverAvailableQuantity = GetAccValue("ST", "IsExceedingAvilableOutStock");
            hasSALowestSalePriceControl = GetAccValue("SA", "IsLowestSalePriceControl");
            hasPUHighestPurchasePriceControl = GetAccValue("PU", "IsHighestPurchasePriceControl");

            hasDeliveryAuto2Stock = GetAccValue("SA", "IsDeliveryOrderAutoStockOrder");
            hasArrivalAuto2Stock = GetAccValue("PU", "IsPurchaseOrderAutoStockOrder");
            hasBatchWithPriceMode = GetAccValue("", "IsBatchNumberWithPriceMode");
            // Price mode is kept as the integer value of the ST PriceMode option. Unlike the
            // flags, it is not compared with "1", and a non-numeric value throws.
            priceMode = int.Parse(((SM.AccountInfo.DTO.AccInformationDTO)accInfoService.GetAccountInfo("ST", "PriceMode")).Value);
        }

        /// <summary>
        /// Returns true only when the option's Value is exactly the string "1"; "0", "true", an
        /// empty string or null all give false. The result of GetAccountInfo is cast to
        /// AccInformationDTO, so any other returned type throws InvalidCastException.
        /// </summary>
        private bool GetAccValue(string module, string name)
        {
            if (((SM.AccountInfo.DTO.AccInformationDTO)accInfoService.GetAccountInfo(module, name)).Value == "1")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Field initialisers run before the constructor body, so this service is already assigned
        /// when the constructor calls GetAccValue.
        /// </summary>
        private Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo accInfoService = ServiceFactory.getService<Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo>();
        private IPeriodService period = ServiceFactory.getService<Ufida.T.SM.PeriodSetting.Interface.IPeriodService>();

        private DateTime openDate;

        public DateTime OpenDate
        {
            get { return openDate; }
        }

        private bool hasMultiCurrency;

        public bool HasMultiCurrency
        {
            get { return hasMultiCurrency; }
        }

        private bool hasSAProcessMerge;

        public bool HasSAProcessMerge
        {
            get { return hasSAProcessMerge; }
        }

        private bool hasPUProcessMerge;

        public bool HasPUProcessMerge
        {
            get { return hasPUProcessMerge; }
        }

        private bool hasInvLocationManage;

        public bool HasInvLocationManage
        {
            get { return hasInvLocationManage; }
        }

        private bool hasShelfLifeManage;

        public bool HasShelfLifeManage
        {
            get { return hasShelfLifeManage; }
        }

        private bool hasBatchCodeManage;

        public bool HasBatchCodeManage
        {
            get { return hasBatchCodeManage; }
        }

        private bool hasPartnerClassified;

        public bool HasPartnerClassified
        {
            get { return hasPartnerClassified; }
        }

        private bool hasInventoryClassified;

        public bool HasInventoryClassified
        {
            get { return hasInventoryClassified; }
        }

        private bool hasOverAvailableQuantity;

        public bool HasOverAvailableQuantity
        {
            get { return hasOverAvailableQuantity; }
        }

        private bool hasSALowestSalePriceControl;

        public bool HasSALowestSalePriceControl
        {
            get { return hasSALowestSalePriceControl; }
        }
        private bool hasPUHighestPurchasePriceControl;

        private bool HasPUHighestPurchasePriceControl
        {
            get { return hasPUHighestPurchasePriceControl; }
        }
        private bool hasDeliveryAuto2Stock;

        public bool HasDeliveryAuto2Stock
        {
            get { return hasDeliveryAuto2Stock; }
        }

        private bool hasArrivalAuto2Stock;

        public bool HasArrivalAuto2Stock
        {
            get { return hasArrivalAuto2Stock; }
        }

        private bool hasBatchWithPriceMode;

        public bool HasBatchWithPriceMode
        {
            get { return hasBatchWithPriceMode; }
        }

        private int priceMode;

        public int PriceMode
        {
            get { return priceMode; }
        }

    }
}
