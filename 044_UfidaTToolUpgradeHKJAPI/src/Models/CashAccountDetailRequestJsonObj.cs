/*
 * Carries the body of a paged cash-account detail query; lowercase property names serialize as the
 * JSON keys, and otherParam nests a single key string.
 */
namespace Ufida.T.Tool.Upgrade.HKJAPI.Models
{
    public class CashAccountDetailRequestJsonObj
    {
        public string glAccountId { get; set; }

        public OtherParam otherParam { get; set; }

        public int pageIndex { get; set; }

        public int pageSize { get; set; }

        public string period { get; set; }

        public class OtherParam
        {
            public string key { get; set; }
        }
    }
}
