// Stand-in (037): platform types of Ufida.T.EAP.Login that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.Login
{
    public class AccountManager
    {
        public static dynamic GetSetupVersion(params object[] args) { return null; }
        public static dynamic GPath { get; set; }
        public dynamic GetDsName(params object[] args) { return null; }
        public static dynamic GetHostAndPort(params object[] args) { return null; }
        public dynamic GetNewDsName(params object[] args) { return null; }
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
