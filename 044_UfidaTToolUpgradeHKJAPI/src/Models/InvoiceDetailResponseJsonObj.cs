/*
 * Holds one invoice as the detail query returns it, with its header values, a list of Detail lines
 * and the linked Receipt. Dates such as bizDate, dueDate, createdAt and uploadedAt are plain long
 * values, so no date conversion takes place on reading.
 */
using System.Collections.Generic;

namespace Ufida.T.Tool.Upgrade.HKJAPI.Models
{
    /// <summary>
    /// 发票详情响应json对象
    /// </summary>
    public class InvoiceDetailResponseJsonObj
    {
        /// <summary>
        /// 发票id
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 发票号码
        /// </summary>
        public string invoiceNo { get; set; }

        /// <summary>
        /// 发票代码
        /// </summary>
        public string invoiceCode { get; set; }

        /// <summary>
        /// 会计月份
        /// </summary>
        public string acctgPeriod { get; set; }

        /// <summary>
        /// CustVendorId is reused as the type of Receipt.category.
        /// </summary>
        public CustVendorId custVendorId { get; set; }

        /// <summary>
        /// 红蓝字信息
        /// </summary>
        public ValueLable redBlueFlagEnum { get; set; }

        public ValueLable noteTypeEnum { get; set; }
        public long bizDate { get; set; }
        /// <summary>
        /// The original-currency totals are decimal? and stay null when absent, while the
        /// base-currency totals and taxPct are non-nullable and read as 0 when missing.
        /// </summary>
        public decimal? totalTax { get; set; }
        public decimal? totalAmountWithoutTax { get; set; }
        public decimal? totalAmountWithTax { get; set; }
        public decimal baseTotalTax { get; set; }
        public decimal baseTotalAmountWithoutTax { get; set; }
        public decimal baseTotalAmountWithTax { get; set; }
        public decimal taxPct { get; set; }
        public string taxNo { get; set; }
        public string comments { get; set; }

        /// <summary>
        /// 进项还是销项
        /// </summary>
        public ValueLable inOutTypeEnum { get; set; }
        public bool isAuth { get; set; }
        public bool simulationCertified { get; set; }
        public long dueDate { get; set; }
        public bool isElectronic { get; set; }

        /// <summary>
        /// 发票的详情信息
        /// </summary>
        public List<Detail> details { get; set; }
        /// <summary>
        /// The receipt is a single object; it stays null when the key is absent.
        /// </summary>
        public Receipt receipt { get; set; }
    }

    /// <summary>
    /// 发票中的详情信息
    /// </summary>
    public class Receipt
    {
        public long id { get; set; }
        /// <summary>
        /// receiptType and status use the same ValueLable type as the invoice enum fields.
        /// </summary>
        public ValueLable receiptType { get; set; }
        public long createdAt { get; set; }
        public string receiptNo { get; set; }
        public long uploadedAt { get; set; }
        public decimal amount { get; set; }
        public ValueLable status { get; set; }
        public string fileUrl { get; set; }
        public bool isCancelled { get; set; }
        public CustVendorId category { get; set; }
    }
}
