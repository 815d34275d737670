using System;
using System.Data.SqlClient;
using Ufida.T.EAP.Dal;

namespace Ufida.T.EAP.Data
{
    /// <summary>A list's column set (the columns a user shows, with their widths): table eap_ColumnSetWidth.</summary>
    public static partial class ColumnSetHelp
    {
        /// <summary>The fields a list selects: all of them ("*"); no column set narrows them here.</summary>
        public static string GetSelectFieldsByColumnSet(string dtoName, string columnSetId, string businessCode)
        {
            return "*";
        }

        public static void ChangeGridColumnWidth(string userId, string columnSetKey, string columnName, int width)
        {
            DBSession session = DBSessionFactory.getDBSession();
            SqlParameter[] ps = { new SqlParameter("@u", userId), new SqlParameter("@k", columnSetKey), new SqlParameter("@c", columnName), new SqlParameter("@w", width) };
            if (session.executeNonQuery("update eap_ColumnSetWidth set Width=@w where UserId=@u and ColumnSetKey=@k and ColumnName=@c", ps) == 0)
                session.executeNonQuery("insert into eap_ColumnSetWidth (UserId, ColumnSetKey, ColumnName, Width) values (@u, @k, @c, @w)", ps);
        }
    }
}
