/*
 * Gives each derived test a fresh database folder under the temp path, a context signed in as user
 * 1 on data source acc1, an empty list of applied metadata, and a service for each interface in
 * Answered. Dispose registers null for those interfaces again. The helpers run SQL on the current
 * session, write account options, reach the option service and search the applied metadata texts.
 * SignIn adds a user and account 49 to the system database, signs in through the login service and
 * returns it, so the caller can log out.
 */
using System;
using System.IO;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.VoucherSetting.Interface;

namespace Ufida.T.Tests.UA
{
    /// <summary>一个账套（数据源 acc1）、用户 1：047-050 的插件经平台的分派运行</summary>
    public abstract class UATestBase : System.IDisposable
    {
        /// <summary>
        /// Registering null for each type in Answered undoes the constructor's registrations, so a
        /// later test class resolves these interfaces from scratch.
        /// </summary>
        public void Dispose() { foreach (System.Type t in Answered) Ufida.T.EAP.Aop.ServiceFactory.Register(t, null); }

        private static readonly System.Type[] Answered = { typeof(IVoucherTypeService), typeof(Ufida.T.SM.PeriodSetting.Interface.IPeriodService) };

        protected UATestBase()
        {
            // A GUID-named folder per instance gives each test its own database files, so rows
            // written by one test never reach another.
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "tplus-ua-" + Guid.NewGuid().ToString("N")));
            TPContext.Current.SetUser(new UserInfo { UserID = "1", Name = "u1", DataSource = "acc1" });
            MetaDataProcessor.Applied.Clear();
            // the WF tests' classes answer IVoucherTypeService (and move the data folder), 034's calendar IPeriodService: here the platform's stand-in does
            foreach (System.Type t in Answered) ServiceFactory.Register(t, Ufida.T.Stubs.ServiceStandIn.Create(t));
        }

        protected static void Sql(string sql) { DBSessionFactory.getDBSession().executeNonQuery(sql); }

        protected static object Value(string sql) { return DBSessionFactory.getDBSession().findValue(sql); }

        /// <summary>
        /// The update runs first, and the insert's select yields a row only when changes() reports
        /// that the update touched none. The name therefore ends with exactly one row, whether or
        /// not it existed before.
        /// </summary>
        protected static void Option(string name, string value) { Sql("update eap_accInformation set value='" + value + "' where name='" + name + "'; insert into eap_accInformation(name,value) select '" + name + "','" + value + "' where changes()=0"); }

        protected static IAccountOptionService Options { get { return ServiceFactory.getService<IAccountOptionService>(); } }

        /// <summary>
        /// All applied texts are joined with newlines before the search, so a text that itself
        /// holds a newline can match across two adjacent entries.
        /// </summary>
        protected static bool Applied(string text) { return string.Join("\n", MetaDataProcessor.Applied.ToArray()).Contains(text); }

        /// <summary>u1 (not an administrator) signs in to account 49 (acc1) with the token given; the caller logs him out</summary>
        protected static Ufida.T.SM.Login.Interface.ILogin SignIn(string token)
        {
            DBSessionFactory.getDBSession("CALVERIXSystem").executeNonQuery("insert into eap_user(id,name,password) values ('1','u1','pw'); insert into EAP_Account(cAcc_Num,cAcc_Name,DsName) values (49,'demo','acc1')");
            Ufida.T.SM.Login.Interface.ILogin login = ServiceFactory.getService<Ufida.T.SM.Login.Interface.ILogin>();
            login.SimulationLoginByAccNum("u1", "pw", "49", "browser", token, new DateTime(2026, 12, 13));
            return login;
        }
    }
}
