/*
 * Reads, adds and deletes workflow audit log rows in Eap_WFAuditLog, which are keyed by BizCode
 * and EntityID. The typed lookups build OQL where text, escape each value with
 * PersistUtil.EscapeSqlValue, and load WFAuditLog DTOs through PersistUtil.GetDTOList. The other
 * paths run raw SQL through a DBSession, PersistUtil.GetDataTable or PersistUtil.ExecuteSql. The
 * IsCurrent flag marks some logs as current: readers can filter on it, UpdateWFAudit_IsCurrent
 * sets it on every log of a document, and one delete overload removes only current rows.
 * GetBackAuditVoucher returns query text instead of running it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Dal.DbHelper;
using Ufida.T.EAP.DBLayer;
using Ufida.T.EAP.DBLayer.Common;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.WF.DTO;
using Ufida.T.EAP.Logging;
using System.Data.SqlClient;

namespace Ufida.T.EAP.WF.BE
{
    public class WFAuditLogBE
    {
        /// <summary>
        /// 获取审核信息的字段值
        /// </summary>
        /// <param name="bizCode"></param>
        /// <param name="entityId"></param>
        /// <returns></returns>
        public List<WFAuditInfo> GetWFAuditInfosByLogs(string bizCode, object entityId)
        {
            List<WFAuditInfo> result = new List<WFAuditInfo>();
            // The left joins keep audit rows that have no task or no node; for those rows Title is
            // DBNull and is mapped to an empty string below. Rows are ordered by ts, then
            // AuditTime.
            string strSql =
                        @"select c.Title,a.AuditAction,a.AuditorName,a.AuditTime,a.Opinion,a.AuditorID from eap_wfauditlog a 
                            left join eap_wftask b on a.id = b.AuditLogID
                            left join eap_wfnode c on b.NodeID = c.id
                            where a.EntityID = @EntityId and a.BizCode =@BizCode
                            order by a.ts,a.AuditTime";
            DBSession session = DBSessionFactory.getDBSession();

            // Both values are sent as NVarChar parameters, so entityId is compared as text
            // whatever its runtime type.
            IDataParameter[] arrPar = new IDataParameter[]{
                new SqlParameter { ParameterName = "@EntityId", IsNullable = false, SqlDbType = SqlDbType.NVarChar, Direction = ParameterDirection.Input,Value = entityId},
                new SqlParameter { ParameterName = "@BizCode", IsNullable = false, SqlDbType = SqlDbType.NVarChar, Direction = ParameterDirection.Input,Value = bizCode}
            };

            using (var reader = session.getReader(strSql, arrPar))
            {
                while (reader.Read())
                {
                    // AuditAction and AuditorID go through int.Parse on their text, so each row
                    // must hold a number in both columns; a DBNull turns into an empty string and
                    // throws FormatException. AuditTime is kept as the text ToString gives, so its
                    // format follows the current culture.
                    WFAuditInfo bizAudit = new WFAuditInfo
                    {
                        Title = reader["Title"] == DBNull.Value ? "" : reader["Title"].ToString(),
                        AuditAction = int.Parse(reader["AuditAction"].ToString()),
                        Auditor = reader["AuditorName"] == DBNull.Value ? "" : reader["AuditorName"].ToString(),
                        AuditDate = reader["AuditTime"].ToString(),
                        Opinion = reader["Opinion"] == DBNull.Value ? "" : reader["Opinion"].ToString(),
                        UserId = int.Parse(reader["AuditorID"].ToString())
                    };
                    result.Add(bizAudit);
                }
                reader.Close();
            }
            return result;
        }
        /// <summary>
        /// 获取审核记录。
        /// </summary>
        /// <param name="bizCode">单据类型编码</param>
        /// <param name="entityID">单据ID</param>
        /// <param name="isAll">是否取该Entity的所有审核记录。False：仅取当前相关记录。</param>
        /// <returns>审核记录列表。</returns>
        public IList<WFAuditLog> GetAuditLogs(string bizCode, object entityID, bool isAll)
        {
            string whereSql = " 1=1";
            // Both branches replace the initial text. The where text also carries the order by
            // clause, which reaches the persister inside WhereOql. With isAll false, only rows
            // with IsCurrent=1 are returned.
            if (isAll)
            {
                whereSql = " entityID=N'" + PersistUtil.EscapeSqlValue(entityID) + "' and BizCode=N'" + PersistUtil.EscapeSqlValue(bizCode) + "' order by ts,AuditTime";
            }
            else
            {
                whereSql = " entityID=N'" + PersistUtil.EscapeSqlValue(entityID) + "' and BizCode=N'" + PersistUtil.EscapeSqlValue(bizCode) + "' and IsCurrent=1 order by ts,AuditTime";
            }
            return GetAuditLogs(whereSql);
        }

        /// <summary>
        /// 获取审核记录。
        /// </summary>
        /// <param name="entityID">单据ID</param>
        /// <param name="isAll">是否取该Entity的所有审核记录。False：仅取当前相关记录。</param>
        /// <returns>审核记录列表。</returns>
        public IList<WFAuditLog> GetAuditLogs(object entityID, bool isAll)
        {
            string whereSql = " 1=1";
            // This overload does not filter on BizCode, so logs of every document type with the
            // same ID match. It sorts by AuditTime and then ts, the reverse of the BizCode
            // overload.
            if (isAll)
            {
                whereSql = " entityID=N'" + PersistUtil.EscapeSqlValue(entityID) + "' order by AuditTime,ts";
            }
            else
            {
                whereSql = " entityID=N'" + PersistUtil.EscapeSqlValue(entityID) + "' and IsCurrent=1 order by AuditTime,ts";
            }
            return GetAuditLogs(whereSql);
        }

        private IList<WFAuditLog> GetAuditLogs(string whereSql)
        {
            IList<WFAuditLog> logs = new List<WFAuditLog>();
            // The result is an empty list, never null, when nothing matches or the persister
            // returns null. Each element is cast to WFAuditLog while it is copied.
            IList logList = PersistUtil.GetDTOList(new WFAuditLog(), whereSql);
            if (logList != null && logList.Count > 0)
            {
                foreach (WFAuditLog log in logList)
                {
                    logs.Add(log);
                }
            }
            return logs;
        }

        /// <summary>
        /// 获取审核记录
        /// </summary>
        /// <param name="bizCode">单据类型编码</param>
        /// <param name="entityIDList">单据ID列表。</param>
        /// <returns>审核记录列表。</returns>
        public IList<WFAuditLog> GetAuditLogs(string bizCode, IList<string> entityIDList)
        {
            IList<WFAuditLog> logs = new List<WFAuditLog>();
            // A null or empty ID list returns an empty list without querying, so an empty in ()
            // list is never built.
            if (entityIDList == null || entityIDList.Count == 0)
            {
                return logs;
            }

            string strIDList = string.Empty;
            foreach (var entityID in entityIDList)
            {
                // Builds a quoted list: the IDs 7 and 8 give N'7',N'8' once the trailing comma is
                // trimmed.
                strIDList = strIDList + "N'" + PersistUtil.EscapeSqlValue(entityID) + "',";
            }
            strIDList = strIDList.TrimEnd(',');

            // Only current logs (IsCurrent=1) are returned, sorted by AuditTime.
            string whereSql = " BizCode='" + PersistUtil.EscapeSqlValue(bizCode) + "' and entityID in (" + strIDList + ") and IsCurrent=1 order by AuditTime";

            IList logList = PersistUtil.GetDTOList(new WFAuditLog(), whereSql);

            if (logList != null && logList.Count > 0)
            {
                foreach (WFAuditLog log in logList)
                {
                    logs.Add(log);
                }
            }

            return logs;
        }

        /// <summary>
        /// 特殊查询接口，不支持删除
        /// </summary>
        /// <param name="bizCode"></param>
        /// <param name="entityIDList"></param>
        /// <returns></returns>
        public DataTable GetAuditLogs(string bizCode, List<string> entityIDList, bool isAll)
        {
            // Loads the IDs into a table variable and filters with in (select ...), so the IDs are
            // not placed inline in the select.
            StringBuilder strTmp = new StringBuilder(@"declare @tmp table (entityId int);");
            for (var i = 0; i < entityIDList.Count; i++)
            {
                // Starts a new insert every 900 values and ends each full batch with a semicolon,
                // which keeps every VALUES list under SQL Server's limit of 1000 rows. For 1900
                // IDs, inserts start at indexes 0, 900 and 1800; indexes 1 to 899 are appended as
                // extra rows of the first insert.
                if (i == 0 || i % 900 == 0)
                {
                    strTmp.AppendLine("insert into @tmp(entityId) values(N'" + PersistUtil.EscapeSqlValue(entityIDList[i]) + "')");
                }
                else
                {
                    strTmp.Append(",(N'" + PersistUtil.EscapeSqlValue(entityIDList[i]) + "')");
                }
                if ((i + 1) % 900 == 0)
                {
                    strTmp.Append(";");
                }
            }
            // The table name fills every {0}. AuditorName here is the Code from EAP_User joined on
            // AuditorID, and it is null when no user matches.
            StringBuilder strsql = new StringBuilder(string.Format(@"select {0}.id, {0}.ts, {0}.updatedBy,{0}.updated, {0}.SolutionID, {0}.BizCode, {0}.EntityID, {0}.EntityCode, {0}.Opinion, {0}.AuditAction, {0}.AuditorID, EAP_User.Code AS AuditorName, {0}.AuditTime, {0}.IsCurrent FROM {0} LEFT JOIN EAP_User ON {0}.AuditorID=EAP_User.id " +
                " where BizCode='" + PersistUtil.EscapeSqlValue(bizCode) + "' and entityID in ( select entityId from @tmp )"
                , "Eap_WFAuditLog"));

            if (!isAll)
            {
                strsql.Append(" and IsCurrent=1");
            }
            strsql.Append(" order by AuditTime");
            // The declaration, the inserts and the select run as one batch, because a table
            // variable exists only within the batch that declares it.
            return PersistUtil.GetDataTable(string.Format(@"{0};{1}", strTmp, strsql));
        }

        /// <summary>
        /// 获取审核记录
        /// </summary>
        /// <param name="entityID">单据ID</param>
        /// <returns>true：有审核通过或退回记录 false：无记录</returns>
        public bool GetWFAuditLogs(string entityID)
        {
            // Returns true when any log for the ID has AuditAction 1, 2 or 3, whatever its BizCode
            // and whether or not it is current.
            string whereSql = " entityID='" + PersistUtil.EscapeSqlValue(entityID) + "' and AuditAction in (1,2,3) ";
            IList logList = PersistUtil.GetDTOList(new WFAuditLog(), whereSql);
            if (logList != null && logList.Count > 0)
            {
                return true;

            }
            return false;
        }

        /// <summary>
        /// 获取指定日期、审核人已经进行过审核操作的单据ID
        /// </summary>
        /// <param name="bizCode"></param>
        /// <param name="auditor"></param>
        /// <param name="dateStart"></param>
        /// <param name="dateEnd"></param>
        /// <returns></returns>
        public IList<string> GetAuditEntityId(string bizCode, string auditor, DateTime dateStart, DateTime dateEnd)
        {
            IList<string> ids = new List<string>();
            // Both time bounds are strict, and rows with AuditAction 0 are excluded. The date text
            // comes from TPDateTime.ToSQL, with a different style for each bound.
            string whereSql = " BizCode='" + PersistUtil.EscapeSqlValue(bizCode) + "' and AuditorID='" + PersistUtil.EscapeSqlValue(auditor) + "' and AuditTime >" + TPDateTime.ToSQL(dateStart, TPDateTime.ToSQLStyle.OnlyYMD)
                + " and AuditTime<" + TPDateTime.ToSQL(dateEnd, TPDateTime.ToSQLStyle.OnlyYMDAndLeZero) + " and AuditAction <>0 ";

            IList logList = PersistUtil.GetDTOList(new WFAuditLog(), whereSql);
            if (logList != null && logList.Count > 0)
            {
                foreach (WFAuditLog log in logList)
                {
                    // One ID is added per log row, so a document audited several times within the
                    // range appears several times.
                    ids.Add(log.EntityID.ToString());
                }
            }
            return ids;
        }

        /// <summary>
        /// 获取可撤回的单据的最新的审核日志
        /// </summary>
        /// <param name="bizCode"></param>
        /// <returns></returns>
        public string GetBackAuditVoucher(string bizCode)
        {
            StringBuilder strSql = new StringBuilder();
            // The inner query finds each document's latest ts for this BizCode. Joining back keeps
            // a document only when its row with that latest ts has AuditAction 2 or 3.
            strSql.Append(" select a.EntityID from eap_wfauditlog a inner join ");
            strSql.Append(" (select EntityID,BizCode, max(ts) ts from eap_wfauditlog WHERE BizCode='" + PersistUtil.EscapeSqlValue(bizCode) + "' ");
            strSql.Append(" group by EntityID,BizCode) b ON b.BizCode='" + PersistUtil.EscapeSqlValue(bizCode) + "' and a.EntityID=b.EntityID AND a.BizCode = b.bizcode AND a.ts=b.ts AND a.AuditAction IN (2,3) ");

            return strSql.ToString();
        }

        /// <summary>
        /// 新增审核记录
        /// </summary>
        /// <param name="auditLog">审核记录。</param>
        /// <returns>是否增加成功。</returns>
        public bool AddWFAuditLog(WFAuditLog auditLog)
        {
            // Returns true whenever Save does not throw.
            PersistUtil.Save(auditLog);
            return true;
        }

        /// <summary>
        /// 根据bizCode和ID更新IsCurrent
        /// </summary>
        /// <param name="bizCode">单据类型编码</param>
        /// <param name="entityID">单据ID</param>
        /// <param name="isCurrent">Bool</param>
        /// <returns></returns>
        public bool UpdateWFAudit_IsCurrent(string bizCode, object entityID, bool isCurrent)
        {
            // Sets the flag on every log of the document, current or not. The boolean is written
            // into the SQL as 1 or 0.
            string updateSql = "Update Eap_WFAuditLog set IsCurrent=" + (isCurrent ? 1 : 0) + " where BizCode=N'" + PersistUtil.EscapeSqlValue(bizCode) + "' and EntityID=N'" + PersistUtil.EscapeSqlValue(entityID) + "'";
            PersistUtil.ExecuteSql(updateSql);
            // ExecuteSql's result is not checked, so true is returned either way.
            return true;
        }


        /// <summary>
        /// 根据logID删除审核记录
        /// </summary>
        public void DeleteAuditLog(object logID)
        {
            string deleteSql = "delete from eap_wfAuditLog where id=N'" + PersistUtil.EscapeSqlValue(logID) + "'";
            PersistUtil.ExecuteSql(deleteSql);
        }

        /// <summary>
        ///  根据bizCode和ID删除审核记录
        /// </summary>
        public bool DeleteAuditLogs(string bizCode, object entityID)
        {
            string deleteSql = "delete from eap_wfAuditLog where bizCode=N'" + PersistUtil.EscapeSqlValue(bizCode) + "' and entityID=N'" + PersistUtil.EscapeSqlValue(entityID) + "'";
            PersistUtil.ExecuteSql(deleteSql);
            return true;
        }

        /// <summary>
        ///  根据bizCode和ID以及是否删除所有的审核记录
        /// </summary>
        public bool DeleteAuditLogs(string bizCode, object entityID, bool isDelAll)
        {
            if (isDelAll)
            {
                // With isDelAll true, every log of the document is removed. Otherwise the
                // statement below deletes only rows with IsCurrent=1.
                return DeleteAuditLogs(bizCode, entityID);
            }

            string deleteSql = "delete from eap_wfAuditLog where bizCode=N'" + PersistUtil.EscapeSqlValue(bizCode) + "' and entityID=N'" + PersistUtil.EscapeSqlValue(entityID) + "' and IsCurrent=1";
            PersistUtil.ExecuteSql(deleteSql);


            return true;
        }

        /// <summary>
        /// 根据id列表值，删除
        /// </summary>
        /// <param name="auditLogIDList"></param>
        public bool DeleteAuditLogs(IList<string> auditLogIDList)
        {
            // A null or empty list returns true without running any statement.
            if (auditLogIDList == null || auditLogIDList.Count == 0)
            {
                return true;
            }

            string strIDList = string.Empty;
            foreach (var id in auditLogIDList)
            {
                strIDList = strIDList + "N'" + PersistUtil.EscapeSqlValue(id) + "',";
            }
            strIDList = strIDList.TrimEnd(',');

            string deleteSql = "delete from eap_wfAuditLog where id in (" + strIDList + ")";
            PersistUtil.ExecuteSql(deleteSql);
            return true;
        }
    }
}
