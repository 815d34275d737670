/*
 * Shapes the JSON of one ledger account row for Newtonsoft.Json. Property names match the reply's
 * keys exactly, so renaming one without a JsonProperty attribute leaves it unfilled. Money and
 * quantity values are decimal, so a null or non-numeric value for them makes the parse throw.
 * Assistant types arrive as a nested array of assistantTypesObj.
 */
namespace Ufida.T.Tool.Upgrade.HKJAPI.Models
{
    //会计科目
    public class AccountObj
    {
        public string acctgSystemId { get; set; }
        public string aliasName { get; set; }

       
        /// <summary>
        /// Null when the reply has no assistantTypes key. Each entry describes one assistant
        /// accounting type linked to the account.
        /// </summary>
        public assistantTypesObj[] assistantTypes { get; set; }
        public string balanceId { get; set; }
        /// <summary>
        /// The base-prefixed amounts sit beside the plain ones further down. Both sets are read as
        /// sent, with no conversion between them here.
        /// </summary>
        public decimal baseEndingBalance { get; set; }
        public decimal baseOpeningBalance { get; set; }
        public decimal basePostedCr { get; set; }
        public decimal basePostedDr { get; set; }
        public string currencyCode { get; set; }
        public string currencyId { get; set; }
        public decimal dfAccumulate { get; set; }
        public decimal dfActualBalance { get; set; }
        public decimal dfcurrency{ get; set; }
        public decimal dflj { get; set; }

        public decimal dfljsl { get; set; }

        public decimal dfljwb { get; set; }

        public string drCrDirection { get; set; }

        public decimal endcurrency { get; set; }

        public decimal endingBalance { get; set; }

        public decimal endingQty { get; set; }
        public string glAccountClassId { get; set; }

        public string glAccountCode { get; set; }

        public string glAccountId { get; set; }
        public string glAccountName { get; set; }

        /// <summary>
        /// These flags are bool, so the reply must send values that Json.NET can convert to true or
        /// false.
        /// </summary>
        public bool hasAssistantDetail { get; set; }
        public bool hasForeignCurrency { get; set; }
        public string id { get; set; }
        public string initcurrency { get; set; }
        public bool isAssistantAccount { get; set; }

        public bool isDefault { get; set; }

        public bool isLeaf { get; set; }

        public bool isTotalLine { get; set; }

        public bool isaccountingNum { get; set; }

        public decimal jfAccumulate { get; set; }

        public decimal jfActualBalance { get; set; }

        public decimal jfcurrency { get; set; }

        public decimal jflj { get; set; }


        public decimal jfljsl { get; set; }

        public decimal jfljwb { get; set; }

        public decimal openingBalance { get; set; }
        public decimal openingQty { get; set; }
        public decimal postedCr { get; set; }
        public decimal postedCrQty { get; set; }
        public decimal postedDr { get; set; }
        public decimal postedDrQty { get; set; }

        public string searchText { get; set; }

        public string status { get; set; }

        public string subTypeCode { get; set; }

        /// <summary>
        /// treeLevel and treePath are kept as strings; nothing here splits or parses them.
        /// </summary>
        public string treeLevel { get; set; }
        public string treePath { get; set; }

        public string measuringUnit { get; set; }
        //父账号ID
        public string parentId { get; set; }
    }
    /// <summary>
    /// One entry of AccountObj.assistantTypes, read from the same reply; all four values are
    /// strings.
    /// </summary>
    public class assistantTypesObj
    {
        public string assistantAccountType { get; set; }
        public string assistantAccountTypeFieldName { get; set; }
        public string assistantAccountTypeName { get; set; }
        public string assistantAccountTypeNo { get; set; }
    }
}
