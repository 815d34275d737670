using System;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.FunctionEnableSetting.Interface;
using Ufida.T.WA.Interface;

namespace Ufida.T.WA.BP
{
    /// <summary>薪资管理选项: an option of eap_accInformation ("" when not set); the module starts with the login year.</summary>
    public class WAOption : IWAOption
    {
        public string GetAccInfo(string sysId, string name) { return ServiceFactory.getService<IFunctionEnable>().GetAccountInfo(sysId, name).Value ?? ""; }

        public DateTime GetSystemBeginDateTime() { return new DateTime(TPContext.Current.User.AccountantYear, 1, 1); }
    }
}
