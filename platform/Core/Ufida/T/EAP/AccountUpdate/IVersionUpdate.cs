// Stand-in (037): platform types of Ufida.T.EAP.AccountUpdate that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.AccountUpdate
{
    public interface IVersionUpdate
    {
        dynamic SetUserInfo(params object[] args);
        dynamic GetBackupFileAdditionalInfo(params object[] args);
        dynamic AccountVersionUpdate(params object[] args);
        dynamic AccountVersionUpdateCreate(params object[] args);
        dynamic GetCurProductVersionNum(params object[] args);
        dynamic CheckFileIsValidate(params object[] args);
        dynamic CheckHasDoubleAccount(params object[] args);
    }
}
