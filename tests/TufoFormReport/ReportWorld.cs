using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.VCache;

namespace Ufida.T.Tests.TufoFormReport
{
    /// <summary>The report tests' world: a new data folder, the user of the account "Demo", its options (StdAccount off, TradeKind 1)
    /// and enumerations (tax area 11 北京, tax states 10 and 20).</summary>
    public static class ReportWorld
    {
        public static void Open()
        {
            string dir = Path.Combine(Path.GetTempPath(), "formreport-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("TPLUS_DataFolder", dir);
            DBSessionFactory.UseDataFolder(dir);
            CacheManager.ClearAll();
            TPContext.Current.SetUser(new UserInfo { UserID = "1", UserName = "demo", PersonName = "demo", DataSource = "Demo", LoginDate = DateTime.Today });
            Run("insert into eap_accInformation (name, value, SysID, OptionType) values ('StdAccount', '0', 'StdAccount', 1), ('TradeKind', '1', 'FI', 0);"
                + "insert into eap_enum (id, enumType, code, name) values ('TaxArea11', 'TaxArea', '11', '北京'), ('TufoTaxState10', 'TufoTaxState', '10', '已提交'), ('TufoTaxState20', 'TufoTaxState', '20', '已申报')");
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
    }
}
