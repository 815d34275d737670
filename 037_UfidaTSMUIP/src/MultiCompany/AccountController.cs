/*
 * Returns the accounts the current user can pick, each flagged Selected when its id is among the
 * accounts mapped to the given class. Online deployments read accounts by the user's card number
 * and key as dynamic dictionaries. Other deployments query accounts matching the installed patch
 * version. Both services are resolved once per controller instance in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using Lanmeria.TP.Web.Http;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Server;
using Ufida.T.SM.Interface;
using Ufida.T.SM.Interface.MultiCompany;
using Ufida.T.SM.DTO.MultiCompany;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.SM.UIP.MultiCompany
{
    [MultiCompExceptionFilter]
    [SessionAuthorize]
    public class AccountController : TApiControllerBase
    {
        private readonly IAccount _account;
        private readonly IMultiCompanyClass _multiComp;

        public AccountController()
        {
            _account = ServiceFactory.getService<IAccount>();
            _multiComp = ServiceFactory.getService<IMultiCompanyClass>();
        }

        public List<AccountItem> Get(int? classId)
        {
            var items = new List<AccountItem>();
            var maps = new List<MultiCompanyClassMapDTO>();

            // A null, zero or negative classId leaves maps empty, so every returned item has
            // Selected false.
            if (classId.HasValue && classId.Value > 0)
            {
                // The card number stays empty outside online deployment.
                var cardno = string.Empty;
                if (ServerConstants.GetDeploymentType() == TPDeployment.DeploymentType.Online)
                {
                    cardno = TPContext.Current.User.CardNo;
                }
                maps = _multiComp.GetSetAccounts(classId, cardno);
            }

            if (ServerConstants.GetDeploymentType() == TPDeployment.DeploymentType.Online)
            {
                var dyAccounts = _account.GetAccountsByCardNo(TPContext.Current.User.CardNo, TPContext.Current.User.CDKey);
                foreach (dynamic dic in dyAccounts)
                {
                    // Account codes are left-padded with zeros to six characters, so 12 becomes
                    // 000012. Selected compares ids ignoring case.
                    items.Add(new AccountItem
                    {
                        AccId = Convert.ToString(dic["id"]),
                        AccCode = Convert.ToString(dic["cacc_num"]).PadLeft(6, '0'),
                        AccName = Convert.ToString(dic["cacc_name"]),
                        Version = Convert.ToString(dic["versionno"]),
                        AccManager = Convert.ToString(dic["cacc_mastername"]),
                        Selected = maps.Any(s => s.AccId.Equals(Convert.ToString(dic["id"]), StringComparison.InvariantCultureIgnoreCase))
                    });
                }
            }
            else
            {
                var patchInfo = ServiceFactory.getService<IBuildInfo>().GetPatchBuildInfo();
                // A null patch version becomes an empty string, and single quotes are doubled
                // before the value goes into the filter text, so 1'2 becomes 1''2.
                var patchVersion = (Convert.ToString(patchInfo.PatchVersion) ?? string.Empty).Replace("'", "''");
                // Only accounts with exactly this version and a cState below 100 are requested.
                var condition = string.Format("VersionNo='{0}' and cState<100 ", patchVersion);
                var accounts = _account.GetAccountList(condition);
                foreach (var acc in accounts)
                {
                    items.Add(new AccountItem
                    {
                        AccId = Convert.ToString(acc.AccountID),
                        AccCode = Convert.ToString(acc.AccountNum).PadLeft(6, '0'),
                        AccName = acc.AccountName,
                        Version = acc.VersionNum,
                        AccManager = acc.AccountAdminName,
                        Selected = maps.Any(s => s.AccId.Equals(Convert.ToString(acc.AccountID), StringComparison.InvariantCultureIgnoreCase))
                    });

                }
            }
            // The list is empty when no account is found.
            return items;
        }
    }
}
