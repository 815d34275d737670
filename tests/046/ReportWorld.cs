using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.VCache;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.AccountOption.Interface;

namespace Ufida.T.Tests.TufoFormReport
{
    /// <summary>The report tests' world: a new data folder, the user of the account "Demo", its options and enumerations.</summary>
    public static class ReportWorld
    {
        public static void Open()
        {
            string dir = Path.Combine(Path.GetTempPath(), "formreport-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("TPLUS_DataFolder", dir);
            DBSessionFactory.UseDataFolder(dir);
            CacheManager.ClearAll();
            TPContext.Current.SetUser(new UserInfo { UserID = "1", UserName = "demo", PersonName = "demo", DataSource = "Demo", LoginDate = DateTime.Today });
            ServiceFactory.Register(typeof(IAccountOptionService), new Options());
            ServiceFactory.Register(typeof(IEnumService), new Enums());
        }

        /// <summary>Hands the account options and enumerations back to the program's own services.</summary>
        public static void Close()
        {
            ServiceFactory.Register(typeof(IAccountOptionService), null);
            ServiceFactory.Register(typeof(IEnumService), null);
        }

        public static object Value(string sql, params SqlParameter[] ps)
        {
            return DBSessionFactory.getDBSession().findValue(sql, ps);
        }

        public static void Run(string sql, params SqlParameter[] ps)
        {
            DBSessionFactory.getDBSession().executeNonQuery(sql, ps);
        }

        /// <summary>The add-on of the sub-system: this test assembly, class addOn, one row per extend type.</summary>
        public static void RegisterExtend(Type addOn, string subSys, params int[] extendTypes)
        {
            foreach (int t in extendTypes)
                Run("insert into EAP_ReportServiceExtend (ExtendId, SubSysId, Assembly, ClassName, ExtendType) values (@id, @sys, @dll, @cls, @t)", new SqlParameter("@id", Guid.NewGuid().ToString()),
                    new SqlParameter("@sys", subSys), new SqlParameter("@dll", Path.GetFileName(addOn.Assembly.Location)), new SqlParameter("@cls", addOn.FullName), new SqlParameter("@t", t));
        }

        private class Options : Ufida.T.SM.AccountOption.AccountOptionService, IAccountOptionService
        {
            AccInformationDTO IAccountOptionService.GetAccountInfo(string name) { return Info(name); }
            AccInformationDTO IAccountOptionService.GetAccountInfo(string sysId, string name) { return Info(name); }
            object IAccountOptionService.GetAccValue(string dsName, string name) { return false; }
            AccInformationDTO IAccountOptionService.GetAccountInfoByName(string dsName, string name) { return Info(name); }
            private static AccInformationDTO Info(string name) { return new AccInformationDTO { Value = name == "TradeKind" ? "1" : "" }; }
        }

        private class Enums : EnumService, IEnumService
        {
            EnumItem IEnumService.getEnumValue(string enumName, string code) { return new EnumItem { Id = enumName + code, Code = code, Name = enumName == "TaxArea" ? "北京" : code }; }
        }
    }
}
