/*
 * Plain classes that the invoice service's JSON replies are read into: a total count, list entries
 * that give only an id and a number, detail lines with a name and an amount, and id/name and
 * value/label pairs for referenced objects and enumerations.
 */
namespace Ufida.T.Tool.Upgrade.HKJAPI.Models
{
    /// <summary>
    /// 发票汇总：aggrCount为发票总数
    /// </summary>
    public class Aggr
    {
        public int aggrCount { get; set; }
    }

    /// <summary>
    /// 发票列表中的一张发票，明细按id另取（InvoiceDetailApi）
    /// </summary>
    public class Invoices
    {
        public string id { get; set; }
        public string invoiceNo { get; set; }
    }

    /// <summary>
    /// 发票明细行
    /// </summary>
    public class Detail
    {
        public string name { get; set; }
        /// <summary>
        /// The amount is a decimal, not a double, so it keeps exactly the decimal digits it was
        /// sent with.
        /// </summary>
        public decimal amount { get; set; }
    }

    /// <summary>
    /// 枚举值及其显示名
    /// </summary>
    public class ValueLable
    {
        public string value { get; set; }
        public string label { get; set; }
    }

    /// <summary>
    /// 引用对象（id与名称）
    /// </summary>
    public class CustVendorId
    {
        public string id { get; set; }
        public string name { get; set; }
    }
}
