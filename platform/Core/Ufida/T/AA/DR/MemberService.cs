using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DR.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Logging;
using Ufida.T.ME.DTO;
using Ufida.T.SM.AccountOption.Interface;

namespace Ufida.T.AA.DR
{
    /// <summary>
    /// The member archive as the member jobs read it: members (AA_DR_Member) found by id, code or OQL, points
    /// details written to AA_DR_MemberIntegralDetails, balances changed from a voucher's SQL pieces. Partly a stand-in:
    /// the cloud member service (U会员) is only logged here.
    /// </summary>
    public partial class MemberService : IMember
    {
        private static readonly ILog Log = LogManager.GetLogger("MemberService");
        private static readonly NewDTOPersister Persister = new NewDTOPersister();

        /// <summary>The balances are kept in clear here (see DESSecurity).</summary>
        public string DecryptString(string value) { return value; }

        public MemberDTO FindById(object id) { return FindById(null, id); }

        /// <summary>Written to the view AA_DR_Member, whose insert puts the member in its tables (schema me.sql).</summary>
        public void Create(MemberDTO dto) { Persister.Create(dto); }

        /// <summary>Whether the account already has members (the IC-card account must be set while it has none).</summary>
        public bool IsHaveMemberOfICCard() { return Convert.ToInt32(Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().findValue("select count(*) from AA_DR_Member")) > 0; }

        /// <summary>The WeChat-marketing app is a purchase: not bought here.</summary>
        public void HandleWeChatMarketingBuyInfo() { throw new Ufida.T.EAP.ErrorInfo.BusinessException("HandleWeChatMarketingBuyInfo: not bought"); }

        public void HandleWeChatMarketingBuyInfoNew() { throw new Ufida.T.EAP.ErrorInfo.BusinessException("HandleWeChatMarketingBuyInfoNew: not bought"); }

        public MemberDTO FindById(string selectedFields, object id)
        {
            return (MemberDTO)Persister.SearchByID(new MemberDTO(), id, new OqlCommand { OPathStr = selectedFields, IncludeAssociation = true });
        }

        public MemberDTO FindByIdNoAuth(object id) { return FindById(id); }

        public MemberDTO FindByCode(string code) { return (MemberDTO)Persister.SearchByCode(new MemberDTO(), code); }

        public IList FindList(string selectedFields, string whereOql)
        {
            return Persister.Search(new MemberDTO(), new OqlCommand(null, whereOql) { OPathStr = selectedFields, IncludeAssociation = true });
        }

        public IList FindListNoAuth(string selectedFields, string whereOql) { return FindList(selectedFields, whereOql); }

        /// <summary>Whether the account's members come from the cloud member service (option ME/UMember).</summary>
        public bool IsEnableUMember()
        {
            return ServiceFactory.getService<IAccountOptionService>().GetAccountInfo("ME", "UMember").Value == "1";
        }

        public bool IsEnableUMemberAndUID(object idMember)
        {
            MemberDTO member = idMember == null ? null : FindById(idMember);
            return IsEnableUMember() && member != null && member.Uid > 0;
        }

        public void ValidateMember(MemberDTO member) { }

        public void AddMemberIntegralDetail(MemberIntegralDetailsDTO detail)
        {
            detail.DTOStatus = DTOStatus.New;
            Persister.Create(detail);
        }

        /// <summary>
        /// The points of the details on the members' balance, by their type (clearing, gift, POS exchange and conversion
        /// to stored value take points, the others give them); not deducting takes the change back.
        /// </summary>
        public void DeducteIntegralDetailsDTOs(List<MemberIntegralDetailsDTO> details, bool isDeduct)
        {
            DBSession db = DBSessionFactory.getDBSession();
            foreach (MemberIntegralDetailsDTO detail in details)
            {
                decimal integral = (detail.Integral ?? 0) * (TakingTypes.Contains(detail.IntegralType?.Id) ? -1 : 1) * (isDeduct ? 1 : -1);
                db.executeNonQuery("update AA_DR_Member_Integral set balanceintegral=isnull(balanceintegral,0)+@integral where idmember=@idmember",
                    new SqlParameter("@integral", integral), new SqlParameter("@idmember", detail.Idmember ?? detail.Member?.ID));
            }
        }

        public void UpLoadIntegralDetailsDTOs(List<MemberIntegralDetailsDTO> details) { Log.Info("UpLoadIntegralDetailsDTOs " + details.Count + " (no cloud member service here)"); }

        public void DeleteMemberIntergralDetail(EnumItem itemType, string code)
        {
            DeleteDetails(DBSessionFactory.getDBSession(), "AA_DR_MemberIntegralDetails", new Dictionary<string, string> { { "integraltype", itemType.Id }, { "vouchercode", code } });
        }

        /// <summary>
        /// A voucher's audit on its members: each value of DicMember goes to the table that has its column, over that table's
        /// pieces (SqlFrom/SqlWhere: AA_DR_MemberNew, set; MemberIntegralSqlFrom/Where: AA_DR_Member_Integral and
        /// MemberStorageSqlFrom/Where: AA_DR_Member_Storage, added to the balance); DicStorages and DicIntegral are rows of
        /// AA_DR_MemberStorageDetails and AA_DR_MemberIntegralDetails, their columns' values selected from their SqlFrom/SqlWhere.
        /// </summary>
        public void UpdateMemberForMemberRelate<T>(ParameterDTOByMember parameter, T dto)
        {
            DBSession db = DBSessionFactory.getDBSession();
            ChangeMembers(db, parameter.DicMember);
            foreach (Dictionary<string, string> storage in parameter.DicStorages) InsertDetails(db, "AA_DR_MemberStorageDetails", storage);
            if (parameter.DicIntegral.Count > 0) InsertDetails(db, "AA_DR_MemberIntegralDetails", parameter.DicIntegral);
        }

        /// <summary>The unaudit: DicMember's (negative) values as above; the detail rows whose columns hold DicStorages' and DicIntegral's values are removed.</summary>
        public void DeleteMemberForMemberRelate(ParameterDTOByMember parameter)
        {
            DBSession db = DBSessionFactory.getDBSession();
            ChangeMembers(db, parameter.DicMember);
            foreach (Dictionary<string, string> storage in parameter.DicStorages) DeleteDetails(db, "AA_DR_MemberStorageDetails", storage);
            if (parameter.DicIntegral.Count > 0) DeleteDetails(db, "AA_DR_MemberIntegralDetails", parameter.DicIntegral);
        }

        /// <summary>The points types that take points (as the carry-forward sums them).</summary>
        private static readonly string[] TakingTypes = { "1641", "1642", "1692", "2118" };

        /// <summary>The member's tables: table, its member key, the keys of its FROM and WHERE pieces.</summary>
        private static readonly string[][] MemberTables =
        {
            new[] { "AA_DR_MemberNew", "id", "SqlFrom", "SqlWhere" },
            new[] { "AA_DR_Member_Integral", "idmember", "MemberIntegralSqlFrom", "MemberIntegralSqlWhere" },
            new[] { "AA_DR_Member_Storage", "idmember", "MemberStorageSqlFrom", "MemberStorageSqlWhere" }
        };

        private static void ChangeMembers(DBSession db, Dictionary<string, string> pieces)
        {
            foreach (string[] table in MemberTables)
            {
                string from, where;
                if (!pieces.TryGetValue(table[2], out from) || !pieces.TryGetValue(table[3], out where)) continue;
                HashSet<string> tableColumns = new HashSet<string>(db.findDataTable("select * from " + table[0] + " where 1=0").Columns.Cast<DataColumn>().Select(c => c.ColumnName), StringComparer.OrdinalIgnoreCase);
                List<string> columns = pieces.Keys.Where(tableColumns.Contains).ToList();
                if (columns.Count == 0) continue;
                if (!Regex.IsMatch(from, @"\b" + table[0] + @"\b", RegexOptions.IgnoreCase)) from = table[0] + ", " + from;
                DataTable changes = db.findDataTable("select " + table[0] + "." + table[1] + string.Concat(columns.Select((c, i) => ", (" + pieces[c] + ") as v" + i)) + " from " + from + " where " + where);
                bool set = table[0] == "AA_DR_MemberNew";
                foreach (DataRow row in changes.Rows)
                {
                    List<SqlParameter> values = columns.Select((c, i) => new SqlParameter("@v" + i, row[i + 1] == DBNull.Value && !set ? 0 : row[i + 1])).ToList();
                    values.Add(new SqlParameter("@id", row[0]));
                    db.executeNonQuery("update " + table[0] + " set " + string.Join(",", columns.Select((c, i) => set ? c + "=@v" + i : c + "=isnull(" + c + ",0)+@v" + i)) + " where " + table[1] + "=@id", values.ToArray());
                }
            }
        }

        private static void InsertDetails(DBSession db, string table, Dictionary<string, string> pieces)
        {
            List<string> columns = pieces.Keys.Where(k => k != "SqlFrom" && k != "SqlWhere").ToList();
            db.executeNonQuery("insert into " + table + " (" + string.Join(",", columns) + ") select " + string.Join(",", columns.Select(c => string.IsNullOrWhiteSpace(pieces[c]) ? "null" : pieces[c])) +
                " from " + pieces["SqlFrom"] + " where " + pieces["SqlWhere"]);
        }

        private static void DeleteDetails(DBSession db, string table, Dictionary<string, string> values)
        {
            List<string> columns = values.Keys.ToList();
            db.executeNonQuery("delete from " + table + " where " + string.Join(" and ", columns.Select((c, i) => c + "=@p" + i)), columns.Select((c, i) => new SqlParameter("@p" + i, values[c])).ToArray());
        }

        public void DownLoadMemberDTO(string key, string value, string operation) { Log.Info("DownLoadMemberDTO " + value + " (no cloud member service here)"); }

        public Dictionary<IList<MemberStorageDTO>, int> DownLoadMemberStorage(DateTime beginTime, DateTime endTime, int site) { return new Dictionary<IList<MemberStorageDTO>, int>(); }

        public Dictionary<IList<MemberStorageDTO>, int> DownLoadMemberStorage(string uid) { return new Dictionary<IList<MemberStorageDTO>, int>(); }
    }
}
