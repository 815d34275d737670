// Stand-in (037): platform types of Ufida.T.SM.DTO.MessageCenter that 037 calls; only the members it calls. DevVoucherMessageSet below is the service, real in its plainest form.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Ufida.T.EAP.Dal;

namespace Ufida.T.SM.DTO.MessageCenter
{
    /// <summary>一条二开单据消息订阅：哪个账套的哪张单据在哪个动作时推送</summary>
    public class DevVoucherMessageSetVM
    {
        /// <summary>
        /// Save treats a null ID as a request for a new GUID.
        /// </summary>
        public string ID { get; set; }
        public string DsName { get; set; }
        public string ModuleCode { get; set; }
        public string MenuCode { get; set; }
        public string SendAction { get; set; }
    }

    /// <summary>
    /// Contract for subscriptions and their callback. ClearCallBackInfo takes the callback id as
    /// its first loose argument.
    /// </summary>
    public interface IDevVoucherMessageSet
    {
        bool VerifyUrl(string url, string token);
        bool SaveCallbackInfo(string url, string token);
        dynamic ClearCallBackInfo(params object[] args);
        DataTable GetAll();
        List<object> GetAccount();
        List<object> GetMoudule(string dsName);
        List<object> GetVoucher(string dsName, string moduleCode);
        List<object> GetSendActionByMenu(string dsName, string menuCode);
        DataTable GetCallbackInfo();
        bool CheckSignature(string nonce, string timestamp, string token, string signature);
        void Save(DevVoucherMessageSetVM vm);
        bool IsExist(DevVoucherMessageSetVM vm);
        void Delete(string id);
    }

    /// <summary>
    /// 二开单据消息订阅：订阅存于系统库 SM_DevVoucherMessageSet，回调地址与 Token 存于 SM_DevVoucherMessageCallback。
    /// 签名：token、timestamp、nonce 排序后相连的 SHA1（十六进制小写）；验证回调地址：带签名 GET 该地址，它须原样答回 echostr。
    /// 选择列表：系统库 EAP_Account 的账套；账套库 eap_menu 的一级菜单是模块，模块之下的末级菜单是单据，单据菜单的功能（EAP_FunctionAuth）是推送的动作。
    /// </summary>
    public class DevVoucherMessageSet : IDevVoucherMessageSet
    {
        /// <summary>
        /// Each call opens its own session on the system data source. The per-account pickers open
        /// getDBSession(dsName) instead.
        /// </summary>
        private static DBSession getDBSession() { return DBSessionFactory.getUserCtrlTranSession(DBSessionFactory.SystemDataSource); }

        public static string Sign(string nonce, string timestamp, string token)
        {
            // Null parts count as empty, and the ordinal sort keeps the order independent of
            // culture. Example: token "b", timestamp "a", nonce "c" are hashed as the UTF-8 bytes
            // of "abc".
            string s = string.Concat(new[] { token ?? "", timestamp ?? "", nonce ?? "" }.OrderBy(x => x, StringComparer.Ordinal));
            // Each of the 20 hash bytes becomes two lowercase hex digits, so the result has 40
            // characters.
            using (SHA1 sha = SHA1.Create()) return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(s)).Select(b => b.ToString("x2")));
        }

        public bool CheckSignature(string nonce, string timestamp, string token, string signature)
        {
            // The comparison is exact and case-sensitive, so an uppercase hex signature fails. A
            // null or empty signature always fails.
            return !string.IsNullOrEmpty(signature) && Sign(nonce, timestamp, token) == signature;
        }

        public bool VerifyUrl(string url, string token)
        {
            // echostr is a fresh 32-hex-digit GUID, nonce a non-negative random int, and timestamp
            // the current UTC Unix time in seconds.
            string echostr = Guid.NewGuid().ToString("N"), nonce = new Random().Next().ToString(), timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
            using (WebClient client = new WebClient { Encoding = Encoding.UTF8 })
            {
                // The parameters are joined with "&" when the URL already has a query. Only the
                // token needs escaping, because the other values are hex digits or decimal digits.
                string answer = client.DownloadString(url + (url.Contains("?") ? "&" : "?") + "echostr=" + echostr + "&nonce=" + nonce + "&timestamp=" + timestamp
                    + "&token=" + Uri.EscapeDataString(token ?? "") + "&signature=" + Sign(nonce, timestamp, token));
                // Whitespace and then surrounding double quotes are trimmed, so a JSON string
                // answer still matches. Network and HTTP errors propagate as WebException.
                return answer.Trim().Trim('"') == echostr;
            }
        }

        public bool SaveCallbackInfo(string url, string token)
        {
            DBSession db = getDBSession();
            // The delete and insert are separate statements. After a successful save the table
            // holds only the new row.
            db.executeNonQuery("delete from SM_DevVoucherMessageCallback");
            // A null token is stored as an empty string, and the method reports true when the
            // insert affects a row.
            return db.executeNonQuery("insert into SM_DevVoucherMessageCallback(id,Url,Token) values(@id,@u,@t)", new SqlParameter("@id", Guid.NewGuid().ToString()), new SqlParameter("@u", url), new SqlParameter("@t", token ?? "")) > 0;
        }

        /// <summary>
        /// args must hold at least the id. The result is the affected-row count, typed dynamic.
        /// </summary>
        public dynamic ClearCallBackInfo(params object[] args) { return getDBSession().executeNonQuery("delete from SM_DevVoucherMessageCallback where id=@id", new SqlParameter("@id", Convert.ToString(args[0]))); }

        public DataTable GetCallbackInfo() { return getDBSession().findDataTable("select * from SM_DevVoucherMessageCallback"); }

        public DataTable GetAll() { return getDBSession().findDataTable("select * from SM_DevVoucherMessageSet"); }

        public void Save(DevVoucherMessageSetVM vm)
        {
            // Null fields other than ID become empty strings, which matches how IsExist compares
            // them. Duplicates are not checked here; IsExist answers that separately.
            getDBSession().executeNonQuery("insert into SM_DevVoucherMessageSet(id,DsName,ModuleCode,MenuCode,SendAction) values(@id,@ds,@mo,@me,@a)", new SqlParameter("@id", vm.ID ?? Guid.NewGuid().ToString()),
                new SqlParameter("@ds", vm.DsName ?? ""), new SqlParameter("@mo", vm.ModuleCode ?? ""), new SqlParameter("@me", vm.MenuCode ?? ""), new SqlParameter("@a", vm.SendAction ?? ""));
        }

        public bool IsExist(DevVoucherMessageSetVM vm)
        {
            // ModuleCode is not part of the match, so the same account, menu and action count as
            // existing under any module.
            return getDBSession().getCount("SM_DevVoucherMessageSet", "DsName=@ds and MenuCode=@me and SendAction=@a", new SqlParameter("@ds", vm.DsName ?? ""), new SqlParameter("@me", vm.MenuCode ?? ""), new SqlParameter("@a", vm.SendAction ?? "")) > 0;
        }

        public void Delete(string id) { getDBSession().executeNonQuery("delete from SM_DevVoucherMessageSet where id=@id", new SqlParameter("@id", id)); }

        /// <summary>
        /// The Code and Name aliases give these rows the same keys as the module, voucher and
        /// action lists, with DsName added.
        /// </summary>
        public List<object> GetAccount() { return Rows(getDBSession().findDataTable("select DsName, cAcc_Num as Code, cAcc_Name as Name from EAP_Account order by cAcc_Num")); }

        /// <summary>
        /// The grade-1 menus of the given account database serve as the modules.
        /// </summary>
        public List<object> GetMoudule(string dsName) { return Rows(DBSessionFactory.getDBSession(dsName).findDataTable("select Code, Name from eap_menu where Grade=1 order by ShowIndex")); }

        public List<object> GetVoucher(string dsName, string moduleCode)
        {
            // All menus are loaded once and walked in memory below.
            DataTable menus = DBSessionFactory.getDBSession(dsName).findDataTable("select Code, Name, SupMenuID, EndGrade from eap_menu order by ShowIndex");
            HashSet<string> under = new HashSet<string> { moduleCode };
            // Grows the set of codes under moduleCode until a pass adds nothing. Example: module M
            // has child G, and G has child V listed after G. Pass one adds G and V (count 1 to 3),
            // pass two adds nothing, and the loop stops.
            for (int n = 0; n != under.Count; )
            {
                n = under.Count;
                foreach (DataRow r in menus.Rows) if (under.Contains(Convert.ToString(r["SupMenuID"]))) under.Add(Convert.ToString(r["Code"]));
            }
            // Only codes whose EndGrade is "1" are returned, as Code/Name dictionaries. The module
            // itself qualifies only if it is such a leaf.
            return menus.Rows.Cast<DataRow>().Where(r => under.Contains(Convert.ToString(r["Code"])) && Convert.ToString(r["EndGrade"]) == "1")
                .Select(r => (object)new Dictionary<string, object> { { "Code", r["Code"] }, { "Name", r["Name"] } }).ToList();
        }

        public List<object> GetSendActionByMenu(string dsName, string menuCode)
        {
            // The menu's functions become the actions, with Code taken from name and Name from
            // title, in tabindex order. A null menu code matches menucode "".
            return Rows(DBSessionFactory.getDBSession(dsName).findDataTable("select name as Code, title as Name from EAP_FunctionAuth where menucode=@m order by tabindex", new SqlParameter("@m", menuCode ?? "")));
        }

        /// <summary>表的行，每行是列名到值</summary>
        private static List<object> Rows(DataTable dt)
        {
            // DBNull cells become null, so callers see plain nulls in the dictionaries.
            return dt.Rows.Cast<DataRow>().Select(r => (object)dt.Columns.Cast<DataColumn>().ToDictionary(c => c.ColumnName, c => r[c] is DBNull ? null : r[c])).ToList();
        }
    }
}
