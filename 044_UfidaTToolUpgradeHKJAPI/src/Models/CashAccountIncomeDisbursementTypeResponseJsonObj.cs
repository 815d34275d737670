/*
 * Models the list of income and disbursement types. Each item carries an id, code, name,
 * accounting-system id and its category entries, each entry with a code, name and integer
 * directionFlag. Lowercase names bind to identically named JSON keys.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Ufida.T.Tool.Upgrade.HKJAPI.Models
{
    public class CashAccountIncomeDisbursementTypeResponseJsonObj
    {
        public List<CashAccountIncomeDisbursementTypeItem> list { get; set; }
    }

    public class CategoryApplsItem
    {
        public string code { get; set; }

        public int directionFlag { get; set; }

        public string name { get; set; }
    }
    public class CashAccountIncomeDisbursementTypeItem
    {
        public long acctgSystemId { get; set; }

        public List<CategoryApplsItem> categoryAppls { get; set; }

        public string code { get; set; }

        public long id { get; set; }

        public string name { get; set; }
    }

}
