// Stand-in: the cloud tenants' account registry is not here (one node runs). An organisation's cloud
// account is answered as an account with no region, so the reporter keeps the configured site.
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.EAP.CommonInterface.Tenant
{
    public static class CloudAccount
    {
        public static AccountStruct GetCloudAccountByOrgId(this IAccount account, string orgId)
        {
            return new AccountStruct();
        }
    }
}
