using System.Collections.Generic;

namespace Ufida.T.Tool.Upgrade.HKJAPI.Models
{
    /// <summary>
    /// Entries in taxPctArr are nullable, so a null rate in the array binds as null instead of
    /// failing.
    /// </summary>
    public class InvoiceResponseJsonObj
    {
        /// <summary>
        /// 一半发票信息，汇总和汇总T都是这个结构
        /// </summary>
        public Aggr aggr { get; set; }

        /// <summary>
        /// 一半发票信息，汇总和汇总T都是这个结构
        /// </summary>
        public Aggr aggrT { get; set; }

        /// <summary>
        /// 发票的一些信息
        /// </summary>
        public List<Invoices> invoices { get; set; }

        /// <summary>
        /// 税率
        /// </summary>
        public List<decimal?> taxPctArr { get; set; }
    }
}
