/*
 * Updates and reads the PrintCount column of a caller-named table for a list of row ids. Each
 * method opens a session from getUserCtrlTranSession and binds the ids as @id0, @id1, ... inside
 * an IN list. It runs its statement between beginTransaction and commit, and the finally block
 * calls rollback and close. The table name is bracketed instead of bound, with ] doubled.
 */
using Ufida.T.EAP.Dal;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
namespace Ufida.T.EAP.Print.BE
{
    public class PrintCountBE
    {
        /// <summary>
        /// Adds printCount to each listed row's PrintCount, counting NULL as 0. A NULL row with
        /// printCount 1 becomes 1, and a row at 3 with printCount 2 becomes 5. printCount is an
        /// int, so only digits and a sign enter the SQL text.
        /// </summary>
        public static void UpdatePrintCount(string tableName, List<string> ids,int printCount)
        {
            DBSession session = DBSessionFactory.getUserCtrlTranSession();
            try
            {
                // The ids ["a","b"] give @id0='a' and @id1='b', with the condition "@id0,@id1".
                // The Select index keeps the names unique even for duplicate ids.
                SqlParameter[] parameters = ids.Select((id, i) => new SqlParameter("@id" + i, id)).ToArray();
                string condition = string.Join(",", parameters.Select(p => p.ParameterName));
                // Doubling ] keeps a name such as a]b whole as [a]]b].
                string sql =string.Format(@"update [{0}] set PrintCount=ISNULL(PrintCount,0)+{2} where id in ({1});", tableName.Replace("]", "]]"),condition,printCount);
                session.beginTransaction();
                session.executeNonQuery(sql, parameters);
                session.commit();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                session.rollback();
                session.close();
            }
        }

        /// <summary>
        /// Returns 0 when the result is null, when its text is empty (as DBNull.Value's is once MAX
        /// finds no non-NULL value), or when it is not an integer.
        /// </summary>
        public static int GetMaxPrintCountFromVoucherIds(string tableName, List<string> ids)
        {
            DBSession session = DBSessionFactory.getUserCtrlTranSession();
            try
            {
                SqlParameter[] parameters = ids.Select((id, i) => new SqlParameter("@id" + i, id)).ToArray();
                string condition = string.Join(",", parameters.Select(p => p.ParameterName));
                string sql = string.Format(@"select max(PrintCount) from [{0}] where id in ({1})",tableName.Replace("]", "]]"), condition);
                session.beginTransaction();
                object maxPrintCountObj= session.findValue(sql, parameters);
                int printCount = -1;
                if (maxPrintCountObj == null || string.IsNullOrEmpty(maxPrintCountObj.ToString()))
                {
                    printCount = 0;
                }
                else if(!int.TryParse(maxPrintCountObj.ToString(),out printCount))
                {
                    printCount = 0;
                }
                session.commit();
                return printCount;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                session.rollback();
                session.close();
            }
        }


        /// <summary>
        /// Works like the maximum query but uses MIN. A non-empty result goes through int.Parse, so
        /// non-integer text throws instead of becoming 0.
        /// </summary>
        public static int GetMinPrintCountFromVoucherIds(string tableName, List<string> ids)
        {
            DBSession session = DBSessionFactory.getUserCtrlTranSession();
            try
            {
                SqlParameter[] parameters = ids.Select((id, i) => new SqlParameter("@id" + i, id)).ToArray();
                string condition = string.Join(",", parameters.Select(p => p.ParameterName));
                string sql = string.Format(@"select min(PrintCount) from [{0}] where id in ({1})", tableName.Replace("]", "]]"), condition);
                session.beginTransaction();
                object maxPrintCountObj = session.findValue(sql, parameters);
                int printCount = -1;
                if (maxPrintCountObj == null || string.IsNullOrEmpty(maxPrintCountObj.ToString()))
                {
                    printCount = 0;
                }
                else 
                {
                    printCount = int.Parse(maxPrintCountObj.ToString());    
                }
                session.commit();
                return printCount;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                session.rollback();
                session.close();
            }
        }
    }
}
