/*
 * Plain property bag pairing an account number and name with a new account number, a list of
 * periods, a chosen period and two integer flags.
 */
using System.Web;
using Ufida.T.EAP.Domains;


namespace Ufida.T.SM.UIP.WebApi
{
    public class CarryForwardInfo
    {
        public int accountNum { get; set; }
        public string accountName { get; set; }
        public string newAccountNum { get; set; }

        public EnumItem[] periodList { get; set; }
        public EnumItem newAccountPeriod { get; set; }
        public int IsArap { get; set; }
        public int IsGL { get; set; }

    }

}
