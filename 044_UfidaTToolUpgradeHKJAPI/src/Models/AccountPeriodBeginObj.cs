/*
 * Models the reply for account opening balances. A wrapper turns the data array into a list of
 * AccountPeriodBeginObj, and each row may carry a relationDetail object whose numbered keys hold
 * the assistant items linked to that row.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Ufida.T.Tool.Upgrade.HKJAPI.Models
{
    public class AccountPeriodBeginListObj
    {
        /// <summary>
        /// A public field rather than a property, which Newtonsoft.Json still fills from the data
        /// key. It is null when the key is missing.
        /// </summary>
        [JsonProperty("data")]
        public IList<AccountPeriodBeginObj> AccountPeriodBeginList;
    }

    public class AccountPeriodBeginObj
    {
        public string balanceId { get; set; }
        public decimal baseEndingBalance { get; set; }
        public decimal baseOpeningBalance { get; set; }
        public decimal basePostedCr { get; set; }
        public decimal basePostedDr { get; set; }
        public string bookId { get; set; }

      
        /// <summary>
        /// The base amounts above are decimal, but these values stay strings, so callers must parse
        /// them before doing arithmetic.
        /// </summary>
        public string dfAccumulate { get; set; }
        public string dfActualBalance { get; set; }
        public string dfcurrency { get; set; }
        public string dflj { get; set; }

        public string dfljsl { get; set; }

        public string dfljwb { get; set; }

        public string drCrDirection { get; set; }

        public string endcurrency { get; set; }

        public string endingBalance { get; set; }

        public string endingQty { get; set; }
        public string glAccountCode { get; set; }

        public string hasAssistantDetail { get; set; }
        public string initcurrency { get; set; }

        public bool isTotalLine { get; set; }

        public string jfAccumulate { get; set; }

        public string jfActualBalance { get; set; }

        public string jfcurrency { get; set; }

        public string jflj { get; set; }

        public string jfljsl { get; set; }

        public string jfljwb { get; set; }

        public string openingBalance { get; set; }
        public string openingQty { get; set; }
        public string postedCr { get; set; }
        public string postedCrQty { get; set; }
        public string postedDr { get; set; }
        public string postedDrQty { get; set; }

        /// <summary>
        /// Null when the row has no assistant detail.
        /// </summary>
        public AssistantDeital relationDetail { get; set; }
        public string subAccountId { get; set; }
    }
    public class AssistantDeital
    {
        /// <summary>
        /// These numbered keys use the same codes that the list APIs set as m_type, for example 001
        /// in PartnerForCustomerApi and 005 in InventoryApi. Only the keys present in the reply are
        /// filled; the rest stay null.
        /// </summary>
        [JsonProperty("001")]
        public relationDetailObj AuxAccCustomer { get; set; }
        [JsonProperty("002")]
        public relationDetailObj AuxAccSupplier { get; set; }
        [JsonProperty("003")]
        public relationDetailObj AuxAccDepartment { get; set; }
        [JsonProperty("004")]
        public relationDetailObj AuxAccPerson { get; set; }
        [JsonProperty("005")]
        public relationDetailObj AuxAccInventory { get; set; }
        [JsonProperty("006")]
        public relationDetailObj AuxAccProject { get; set; }

    }

    /// <summary>
    /// Identifies one linked assistant item by id, name, number and type, all as strings.
    /// </summary>
    public class relationDetailObj
    {
        public string id { get; set; }
        public string name { get; set; }
        public string no { get; set; }
        public string type { get; set; }
    }
}
