// Stand-in (037): platform types of Ufida.T.EAP.Login that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.Login
{
    public class AccountManager
    {
        /// <summary>The installed product's version type (an account's version is compared with it).</summary>
        public static Ufida.T.EAP.DataStruct.Context.VersionTypeEnum GetSetupVersion() { return Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.SM.Interface.IBuildInfo>().GetProductBuildInfo().VersionType; }
        /// <summary>The folder of the data sources' files, with its separator: a new account's data and the local backups go there.</summary>
        public static string GPath { get { return Ufida.T.Stubs.SqlStandIn.DataFolder + System.IO.Path.DirectorySeparatorChar; } }
        /// <summary>The data source of the account number (EAP_Account).</summary>
        public string GetDsName(string accNum) { return new Ufida.T.EAP.CommonInterface.SystemManagement.AccountManage().GetDsName(Convert.ToInt32(accNum)); }
        public static dynamic GetHostAndPort(params object[] args) { return null; }
        /// <summary>A new account's data source: uftdata, the day made (yyMMdd), "_", the account number in six digits.</summary>
        public string GetNewDsName(string accNum) { return "uftdata" + DateTime.Now.ToString("yyMMdd") + "_" + accNum.PadLeft(6, '0'); }
    }

    public enum CreateAccountResult
    {
        ExistsAccountInVersion, Success
    }
    public interface IMBVoucherDesignService
    {
        dynamic UpdateMBVoucherTs(params object[] args);
    }
}
