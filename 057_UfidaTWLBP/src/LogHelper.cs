/*
 * Writes messages tagged with the operator to the LogTMSData.log logger; warnings and errors also
 * insert a row into WL_Operation_Logs through WriteLogToDB. Each message carries the current
 * context user's ID and name, read fresh from TPContext on every call. Every method therefore
 * needs a current user of type UserInfo; otherwise userInfo is null and reading UserID throws.
 */
using Newtonsoft.Json.Linq;
using System;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.DataStruct.Context;
using Newtonsoft.Json;
using System.Threading;

namespace Ufida.T.WL.BP
{
    public class LogHelper
    {
        public static readonly ILog log = LogManager.GetLogger("LogTMSData.log", "");
        /// <summary>
        /// Read from the context on each access, so every call logs whoever is current at the time
        /// of the call.
        /// </summary>
        public static UserInfo userInfo { get { return TPContext.Current.User as UserInfo; } }

        #region 业务日志记录

        /// <summary>
        /// 记录api操作的警告日志信息
        /// </summary>
        /// <param name="methodName"></param>
        /// <param name="logContent"></param>
        public static void TMSWarn(string methodName, string logContent, System.Diagnostics.Stopwatch sw)
        {
            // Stops the caller's stopwatch, so later reads by the caller show the same elapsed
            // time until it is started again.
            sw.Stop();
            // Unlike Warn, this writes only to the file log, not to the database.
            log.Warn(string.Format("【{0}】方法执行人员：{1} {2}\t【{3}】方法执行时长：【{4}】毫秒\t【{5}】方法执行数据：{6}", methodName, userInfo.UserID, userInfo.UserName, methodName, sw.ElapsedMilliseconds,methodName, logContent));
        }

        /// <summary>
        /// 记录  调用api操作   的info日志信息
        /// </summary>
        /// <param name="logContent"></param>
        public static void Info(string logContent)
        {
            // Info goes to the file log only and writes no database row.
            log.Info("OperatorUser:" + userInfo.UserID + " " + userInfo.UserName + "\t" + logContent);
        }

        /// <summary>
        /// 记录  调用api操作   的警告日志信息
        /// </summary>
        /// <param name="logContent"></param>
        public static void Warn(string logContent)
        {
            log.Warn("OperatorUser:" + userInfo.UserID + " " + userInfo.UserName + "\t" + logContent);
            // Stored with the default LogAction "Info", while Error stores "Error".
            WriteLogToDB(logContent);
        }
        /// <summary>
        /// 记录  调用api操作   的error日志信息
        /// </summary>
        /// <param name="logContent"></param>
        public static void Error(string logContent)
        {        
            log.Error("OperatorUser:" + userInfo.UserID +" "+ userInfo.UserName +"\t"+ logContent);
            WriteLogToDB(logContent, "Error");
        }

        /// <summary>
        /// 直接插sql
        /// </summary>
        /// <param name="logContent"></param>
        /// <param name="logAction"></param>
        /// <param name="OperationType"></param>
        public static void WriteLogToDB(string logContent, string logAction = "Info", string OperationType = "TMSApi") 
        {
            EAP.Dal.DBSession se = EAP.Dal.DBSessionFactory.getDBSession();

            // OperationId takes the managed thread ID, LogDate is the local DateTime.Now in ISO
            // 8601 form, and UserID is written unquoted. Text values are embedded as literals with
            // each single quote doubled, so it's becomes 'it''s'. OperationType, logAction and the
            // user name fall back to empty when null, but a null logContent throws
            // NullReferenceException.
            string strSql = @"INSERT INTO [dbo].[WL_Operation_Logs] " +
                                   "([OperationId] " +
                                   ",[OperationType]" +
                                   ",[LogAction]" +
                                   ",[LogDate]" +
                                   ",[OperationUserID]" +
                                   ",[OperationUserName]" +
                                   ",[LogContent]) " +
                             "VALUES " +
                                   " (" +               
                                   Thread.CurrentThread.ManagedThreadId +","+
                                  "'" + (OperationType ?? string.Empty).Replace("'", "''") + "'" + "," +
                                  "'" + (logAction ?? string.Empty).Replace("'", "''") + "'" + "," +
                                   EAP.DataStruct.TPDateTime.ToSQL( DateTime.Now, EAP.DataStruct.TPDateTime.ToSQLStyle.ISO8601) + "," +
                                   userInfo.UserID + "," +
                                  "'" + (userInfo.UserName ?? string.Empty).Replace("'", "''") + "'" + "," +
                                  "'" + logContent.Replace("'", "''") + "'" +
                                   ")";
            // An exception here reaches the Warn or Error caller after the file log line has
            // already been written.
            se.execute(strSql);

        }
        #endregion

    }
}
