/*
 * Keeps print style text per user and list in eap_ListPrintStyle using parameterized SQL. A read
 * returns the empty string when there is no row or the value is NULL. A save updates first and
 * inserts only when the update touched no row.
 */
using System;
using System.Data.SqlClient;
using Ufida.T.EAP.Dal;
using Ufida.T.UA.ListPrint.Interface;

namespace Ufida.T.UA.ListPrint.Service
{
    /// <summary>列表打印样式：按用户、列表保存在账套的 eap_ListPrintStyle；没有保存过的为空串</summary>
    public class ListPrintService : IListPrintService
    {
        public string GetPrintStyle(string userId, string listName)
        {
            // userId and listName are sent as parameters rather than built into the SQL text.
            object style = DBSessionFactory.getDBSession().findValue("select PrintStyle from eap_ListPrintStyle where UserId=@u and ListName=@l",
                new SqlParameter("@u", userId), new SqlParameter("@l", listName));
            // A missing row gives null and a NULL column gives DBNull; both become the empty
            // string.
            return style == null || style == DBNull.Value ? string.Empty : style.ToString();
        }

        public void SaveStyle(string userId, string listName, string printSettings)
        {
            DBSession session = DBSessionFactory.getDBSession();
            SqlParameter[] ps = { new SqlParameter("@u", userId), new SqlParameter("@l", listName), new SqlParameter("@s", printSettings) };
            // A zero update count means the user has no saved style for this list yet, so the same
            // three values are inserted instead.
            if (session.executeNonQuery("update eap_ListPrintStyle set PrintStyle=@s where UserId=@u and ListName=@l", ps) == 0)
                session.executeNonQuery("insert into eap_ListPrintStyle (UserId, ListName, PrintStyle) values (@u, @l, @s)", ps);
        }
    }
}
