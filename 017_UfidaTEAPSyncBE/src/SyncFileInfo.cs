/*
 * Reads and writes rows of Eap_syncfileinfo, which records generated sync files and their
 * timestamps. Most statements add a BapType condition for the current user's client type.
 * FindTable(string) runs its SQL as given, and UpdateDBFileInfo targets a row by id alone. String
 * values written by insert and update pass through EscapeSql first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
namespace Ufida.T.EAP.Sync.BE
{
    public class SyncFileInfo
    {

        private static ILog log = Ufida.T.EAP.Logging.LogManager.GetLogger(typeof(SyncFileInfo));
        public static string GetCurrentUserType()
        {
            // Uses ClientType as it is, without the "-" to "0" mapping that
            // SyncConfigFactory.GetClientType applies.
            return TPContext.Current.User.ClientType.ToString();            
        }
        private static string EscapeSql(string value)
        {
            // Doubles single quotes, so O'Neil is written inside quotes as O''Neil; null stays
            // null.
            return value == null ? null : value.Replace("'", "''");
        }
       /// <summary>
       /// 开启账套时查找同步包数据
       /// </summary>
       /// <param name="listType"></param>
       /// <param name="accNum"></param>
        /// <returns></returns>
        public DataTable FindTSByDataType(List<string> listType, int accNum)
        {            
            //查找最后一个含有数据库的同步文件(为了查找maxts)
            string sql = string.Empty;
            string strType = string.Empty;
            foreach (string s in listType)
            {
                // Types are joined with commas and placed unquoted in the IN list, so ["1","3"]
                // becomes in (1,3); only the newest row by makedate is returned.
                strType = strType.Length > 0 ? strType + "," + s : s;
            }
            sql = "select top 1 maxts,maxOtherTs,makedate from Eap_syncfileinfo where datatype in (" + strType + ") and accnum = '" + accNum.ToString() + "' And BapType=" + GetCurrentUserType() + "  order by makedate desc";            
            return this.FindTable(sql);
        }

        public DataTable FindTable(string fields, string where, string orderBy)
        {
            string sql = string.Empty;            
            // Blank fields select all columns. The BapType filter is always appended, and the
            // where keyword is added only when the condition does not already start with it. For
            // example, accnum='1' gives where accnum='1' And BapType=2 followed by orderBy.
            if (string.IsNullOrWhiteSpace(fields))
            {
                fields = " * ";
            }
           
            if (string.IsNullOrWhiteSpace(where))
            {
                where = " BapType="+ GetCurrentUserType()+ "";
            }
            else
            {

                where = where + " And BapType=" + GetCurrentUserType() + "";               
            }
            
            if(where.Trim().StartsWith("where"))
                sql = "select " + fields + " from Eap_syncfileinfo " + where + " " + orderBy;
            else
                sql = "select " + fields + " from Eap_syncfileinfo  where " + where + " " + orderBy;
            return this.FindTable(sql);
            
        }
        public DataTable FindTable(string sql)
        {
            DataTable dt = DBSessionFactory.getDBSession().findDataTable(sql);
            return dt;
        }
        public string InsertDBFileInfo(string posMaxts, string localmaxts, string datetime, string filedir, string filename, string deviceId,string syncType,int accNum,string preOtherMaxTs,string localOtherMaxTS)
        {
            // The id is generated before the insert and is returned even when the insert fails and
            // is rolled back; the error is only logged.
            string id = Guid.NewGuid().ToString();
            DBSession userTranSession = DBSessionFactory.getUserCtrlTranSession();
            string sql = @"INSERT INTO Eap_syncfileinfo  (id,posmaxts,maxts,makedate,filepath,reqpos,datatype,filename,accnum,posOtherMaxTs,maxOtherTS,BAPType)
                            VALUES('" + id + "','" + EscapeSql(posMaxts) + "','" + EscapeSql(localmaxts) + "','" + EscapeSql(datetime) + "','" + EscapeSql(filedir) + "','" + EscapeSql(deviceId) + "'," + syncType + ",'" + EscapeSql(filename)+"','"+accNum.ToString()+ "','" + EscapeSql(preOtherMaxTs) + "','" + EscapeSql(localOtherMaxTS) + "','" + GetCurrentUserType()+ "')";
            try
            {
                userTranSession.beginTransaction();
                userTranSession.executeNonQuery(sql);
                userTranSession.commit();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                userTranSession.rollback();
            }
            return id;
        }
        public void UpdateDBFileInfo(string id, string fileName, string localmaxts, string localOtherMaxTS, bool isDel)
        {
            DBSession session = DBSessionFactory.getDBSession();
            string sql;
            // With isDel, the row is deleted by id and the other arguments are ignored; otherwise
            // its maxts, maxOtherTS and filename are overwritten.
            if (isDel)
            {
                sql = "delete from Eap_syncfileinfo where id = '" + EscapeSql(id) + "'";
                log.Info("删除SyncFileInfo数据。");
            }
            else
            {
                sql = "update Eap_syncfileinfo  set maxts = '" + EscapeSql(localmaxts) + "' , maxOtherTS = '" + EscapeSql(localOtherMaxTS) + "', filename = '" + EscapeSql(fileName) + "' where id = '" + EscapeSql(id) + "'";
            }
            session.executeNonQuery(sql);
        }
        public int ExecuteNonQuery(string sql)
        {
            DBSession session = DBSessionFactory.getDBSession();
            // The condition after the last where is wrapped in parentheses before the BAPType
            // filter is added, so OR clauses stay confined: where a=1 or b=2 becomes where (a=1 or
            // b=2) And BAPType=2. Without any where, a new where clause is appended.
            int whereIndex = sql.LastIndexOf("where", StringComparison.OrdinalIgnoreCase);
            if (whereIndex > 0)                
            {
                sql = sql.Substring(0, whereIndex + 5) + " (" + sql.Substring(whereIndex + 5) + ") And BAPType=" + SyncFileInfo.GetCurrentUserType();
            }
            else {
                sql = sql + " where BAPType=" + SyncFileInfo.GetCurrentUserType();
            }
            return session.executeNonQuery(sql);
        }
        /// <summary>
        /// 取本终端最大ts值
        /// </summary>
        /// <returns></returns>
        public string GetMaxTSFromDB()
        {
            // Takes the largest maxts recorded for the current client type only.
            string sql = "select max(maxts) from Eap_syncfileinfo  where   BapType=" + SyncFileInfo.GetCurrentUserType();
            DBSession session = DBSessionFactory.getDBSession();
            object result = session.findValue(sql);

            if (result != null && !string.IsNullOrEmpty(result.ToString()))
                return result.ToString();
            return "0000000000000000";//初始化时是0000000000000000，表示当前是空的，否则通过此方法的result是DBnull
        }
    }
}
