/*
 * Holds JSON shapes for account book data. BookInfoObj is one entry of the list that ListApi
 * returns, and CheckOutPeriodObj carries the result of a period close.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Ufida.T.Tool.Upgrade.HKJAPI.Models
{
    /// <summary>
    /// 账套信息
    /// </summary>

    public class BookInfoObj
    {
        /// <summary>
        /// Every member, flags and periods included, is a string, so callers convert the values
        /// where they need numbers, dates or booleans.
        /// </summary>
        public string acctgSystemId { get; set; }
        public string acctgTransApprovalRequired { get; set; }
        public string acctgTransGroupEnum { get; set; }
        public string approverName { get; set; }
        public string bookCode { get; set; }
        public string bookkeeperName { get; set; }
        public string casherName { get; set; }
        public string disabled { get; set; }
        public string enabledTimes { get; set; }
        public string id { get; set; }
        public string isHidden { get; set; }
        public string latestFiClosedPeriod { get; set; }
        public string latestFiOpenPeriod { get; set; }
        public string name { get; set; }
        public string openingPeriod { get; set; }
        public string srcId { get; set; }
        public string taxIndustryId { get; set; }
        public string taxNo { get; set; }
        public string taxpayerTypeEnum { get; set; }
        public string tenantOwnerName { get; set; }
    }
    public class CheckOutPeriodObj
    {
        public string lastVoucherPeriod { get; set; }
        public string closePeriod { get; set; }
        /// <summary>
        /// A public field filled from the data key; the other three members are properties.
        /// </summary>
        public IList<string> data;
        public bool isSuccess { get; set; }
    }
}
