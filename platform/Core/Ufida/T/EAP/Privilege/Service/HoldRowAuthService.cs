/*
 * Builds row-permission answers from EAP_HoldRowAuth. Most public methods go through HeldRows,
 * which gives null when the user is not controlled for an archive, either as admin by
 * HoldFunctionAuthService.IsAdmin or because no rows are stored, and otherwise SQL selecting the
 * held RowObjectId values. Callers turn null into ' 1=1', 'id:1', true or no condition, and the
 * select into an IN list or an existence check.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Privilege.Interface;

namespace Ufida.T.EAP.Privilege.Service
{
    /// <summary>
    /// 行权限（plainest form）: 账套库 EAP_HoldRowAuth 中为用户存下的档案行（RowObjectId）。
    /// 系统管理员、或在该档案下没有存任何行的用户不受控制（" 1=1"）；否则只能看存下的行。
    /// </summary>
    public class HoldRowAuthService : IHoldRowAuthService
    {
        /// <summary>行权限不存审核控制：不控制</summary>
        public bool IsHasDocUnAuditByMaker(string userId)
        {
            // Returns false for every user id.
            return false;
        }

        public bool IsHasVoucherUnAuditByMaker(string userId)
        {
            // Returns false for every user id.
            return false;
        }

        /// <summary>当前用户全权的档案："档案ID:1"</summary>
        public IList<string> GetArchivesIsAllAuth(string[] archivesIDs)
        {
            // Passing an empty user id makes HeldRows check the current user; for ['75', '96']
            // with rows stored only under '96' the result is ['75:1'].
            return archivesIDs.Where(a => HeldRows(string.Empty, "ArchivesID", a) == null).Select(a => a + ":1").ToList();
        }

        public string GetRowAuthSqlByName(string userID, string archivesName)
        {
            // Matches by the DTOName column.
            return HeldRows(userID, "DTOName", archivesName) ?? " 1=1";
        }

        public string GetRowAuth(string userID, string archivesID)
        {
            // Matches by the ArchivesID column.
            return HeldRows(userID, "ArchivesID", archivesID) ?? " 1=1";
        }

        /// <summary>fields: "PartnerDTO:MemberDTO.idpartner" ...，受控的字段都须在可见行内</summary>
        public string GetDataAuth(string userID, IList<string> fields)
        {
            List<string> conditions = new List<string>();
            foreach (string field in fields)
            {
                // parts[1] must exist, so an entry without ':' throws IndexOutOfRangeException.
                string[] parts = field.Split(':');
                string rows = HeldRows(userID, "DTOName", parts[0]);
                // With stored rows, 'PartnerDTO:MemberDTO.idpartner' becomes 'MemberDTO.idpartner
                // in (select RowObjectId ...)'; uncontrolled entries add nothing.
                if (rows != null) conditions.Add(parts[1] + " in (" + rows + ")");
            }
            return string.Join(" and ", conditions);
        }

        public string GetRowAuthString(string userId, string archivesId)
        {
            // Same answer as GetRowAuth, ' 1=1' included.
            return GetRowAuth(userId, archivesId);
        }

        public bool IsHasRowObjectAuth(string userId, string dtoName, object dtoId)
        {
            // Checks by the DTOName column.
            return Holds(userId, "DTOName", dtoName, dtoId);
        }

        public bool IsHasDetailRowAuth(string userId, string queryFieldName, object id)
        {
            // The query field name is looked up in the ArchivesID column.
            return Holds(userId, "ArchivesID", queryFieldName, id);
        }

        /// <summary>删除档案对象（如枚举项）的行权限：对象ID, 档案</summary>
        public dynamic Delete(params object[] args)
        {
            // args[0] is the row object id and args[1] the archive id, both converted to strings;
            // the object's rows are removed for every user, and the affected count is returned.
            return DBSessionFactory.getDBSession().executeNonQuery("delete from EAP_HoldRowAuth where RowObjectId=@id and ArchivesID=@a",
                new SqlParameter("@id", Convert.ToString(args[0])), new SqlParameter("@a", Convert.ToString(args[1])));
        }

        /// <summary>给出的档案ID中当前用户全权的那些</summary>
        public dynamic IsFullAuth(params object[] args)
        {
            // Convert.ToString turns a null argument into an empty string before the check.
            return GetArchivesIsAllAuth(args.Select(Convert.ToString).ToArray());
        }

        private static bool Holds(string userId, string column, string archive, object id)
        {
            string rows = HeldRows(userId, column, archive);
            // Uncontrolled gives true without a query; otherwise the held-rows select is reused
            // with an added RowObjectId filter, so any returned row means the id is held.
            return rows == null || DBSessionFactory.getDBSession().findDataTable(rows + " and RowObjectId=@id", new SqlParameter("@id", Convert.ToString(id))).Rows.Count > 0;
        }

        /// <summary>为用户存下的该档案的行（select RowObjectId ...）；管理员或没有存行：null</summary>
        private static string HeldRows(string userId, string column, string archive)
        {
            // The admin short-circuit keeps admins uncontrolled for every archive.
            if (HoldFunctionAuthService.IsAdmin(userId)) return null;
            string user = HoldFunctionAuthService.UserOf(userId);
            // column is concatenated into the SQL, and only the literals 'ArchivesID' and
            // 'DTOName' from this class reach it.
            object count = DBSessionFactory.getDBSession().executeScalar("select count(*) from EAP_HoldRowAuth where idactor=@u and " + column + "=@a",
                new SqlParameter("@u", user), new SqlParameter("@a", archive));
            // No stored rows for this user and archive means no control.
            if (Convert.ToInt32(count) == 0) return null;
            // User and archive are inlined rather than bound because the text is embedded into
            // other SQL later, so single quotes are doubled, turning a'b into a''b.
            return "select RowObjectId from EAP_HoldRowAuth where idactor='" + user.Replace("'", "''") + "' and " + column + "='" + archive.Replace("'", "''") + "'";
        }
    }
}
