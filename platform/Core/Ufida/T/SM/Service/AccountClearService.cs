// Stand-in (037): platform types of Ufida.T.SM.Service that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.SM.Service
{
    public class AccountClearService : Ufida.T.SM.Interface.IAccountClear
    {
        /// <summary>Clears the chosen items of an account: the clear operators of the program (plug-ins) run on its data source; "True" when all succeed.</summary>
        public string ClearAccount(List<Ufida.T.EAP.Domains.EnumItem> itemList, string dsName) { return Ufida.T.BAP.BusinessApplication.SMBase.AccountClearDispatcher.AfterClear(dsName, itemList).ToString(); }
    }
}
