// Stand-in (037): the licence (SaaS subscription) service. No licence is here: the subscription is one expired row; the other
// questions answer as the registry's stand-in does (not bought, refused).
using System;
using System.Collections.Generic;
using System.Data;

namespace Ufida.T.EAP.CloudAuthentication.Interface
{
    public class SaasAuthentication : ISaasAuthentication
    {
        private readonly ISaasAuthentication standIn = (ISaasAuthentication)Ufida.T.Stubs.ServiceStandIn.Create(typeof(ISaasAuthentication));

        /// <summary>The subscription: no product, no users, ended on the first day (已过期), no CD key.</summary>
        public dynamic GetSaasAuthenticationInfo(params object[] args)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Productname");
            dt.Columns.Add("Users", typeof(int));
            dt.Columns.Add("ValidityLength", typeof(int));
            dt.Columns.Add("Startdate", typeof(DateTime));
            dt.Columns.Add("Expirydate", typeof(DateTime));
            dt.Columns.Add("cdkey");
            dt.Rows.Add(string.Empty, 0, 0, DateTime.MinValue, DateTime.MinValue, string.Empty);
            return dt;
        }

        public Tuple<string, string> GetOrderOrgIdByCardNo(string cardNo) { return standIn.GetOrderOrgIdByCardNo(cardNo); }
        public dynamic GetSaasAuthenticationInfoByCDKey(params object[] args) { return standIn.GetSaasAuthenticationInfoByCDKey(args); }
        public void UnBindBuyInfoByCardNo(Dictionary<string, object> info) { standIn.UnBindBuyInfoByCardNo(info); }
        public void BindBuyInfoByCardNo(Dictionary<string, object> info) { standIn.BindBuyInfoByCardNo(info); }
        public dynamic ChangeOrgActivator(params object[] args) { return standIn.ChangeOrgActivator(args); }
        public Ufida.T.EAP.DataStruct.Context.VersionTypeEnum GetVersionType(string cardNo, string cdKey, out string message) { return standIn.GetVersionType(cardNo, cdKey, out message); }
        public bool IsDemoCard(params object[] args) { return standIn.IsDemoCard(args); }
    }
}
