/*
 * Queries and maintains eap_wfinprocess rows, each keyed by a BizCode and an EntityID. Checks and
 * single lookups build OQL where text with values escaped by PersistUtil.EscapeSqlValue and go
 * through PersistUtil's persister methods. Bulk lookups build raw SQL and run it through
 * PersistUtil.GetDataTable or a DBSession reader. GetInprocessVoucher supplies the query text that
 * GetInProcess(string) executes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using Ufida.T.EAP.DBLayer;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.WF.DTO;
using Ufida.T.EAP.Dal.DbHelper;
using Ufida.T.EAP.WF.BE;
using Ufida.T.EAP.DBLayer.Common;
using Ufida.T.EAP.DataStruct;
using System.Data.Common;

namespace Ufida.T.EAP.WF.BE
{
    public class WFInProcessBE
    {
        /// <summary>
        /// 检查单据是否已经在流程中。
        /// </summary>
        ///<param name="bizCode">单据类型编码。</param>
        ///<param name="entityID">单据ID。</param>
        /// <returns>Bool。单据是否已经在流程中。</returns>
        public bool CheckHasInProcess(string bizCode, string entityID)
        {

            string whereSql = string.Format("bizCode=N'{0}' and entityID=N'{1}'", PersistUtil.EscapeSqlValue(bizCode), PersistUtil.EscapeSqlValue(entityID));
            // A count of zero means the document is not in process; any positive count returns
            // true.
            if (PersistUtil.GetCount(new WFInProcess(), whereSql) == 0)
            {
                return false;
            }
            return true;

        }

        /// <summary>
        /// 是否存在待办理的任务
        /// </summary>
        ///<param name="bizCode">单据类型编码。</param>
        /// <returns>Bool。单据是否已经在流程中。</returns>
        public bool CheckHasInProcess(string bizCode)
        {
            // Tasks are joined on BizCode and EntityCode, not on EntityID. The count covers the
            // open tasks (TaskStatus 0) of every in-process document of this type.
            string sql = "SELECT count(1) " +
                         "FROM eap_wfinprocess a  " +
                         "INNER JOIN eap_wftask b ON b.BizCode = a.BizCode AND b.EntityCode = a.EntityCode " +
                         "WHERE a.BizCode=@BizCode AND b.TaskStatus=0";

            Dictionary<string, object> para = new Dictionary<string, object>();
            para.Add("@BizCode", bizCode);
            object scalar = DBSessionFactory.getDBSession().executeScalar(sql, para);
            int openCount = 0;
            // A null scalar is treated as a count of 0.
            if (scalar != null)
                openCount = Convert.ToInt32(scalar);
            if (0 == openCount)
            {
                return false;
            }
            return true;

        }

        /// <summary>
        /// 获取单据在流程中的实体。
        /// </summary>
        ///<param name="bizCode">单据类型编码。</param>
        ///<param name="entityID">单据ID。</param>
        /// <returns>WFInProcess。单据流程实体。</returns>
        public WFInProcess GetWFInProcess(string bizCode, string entityID)
        {
            string whereSql = string.Format(" bizCode=N'{0}' and entityID=N'{1}' ", PersistUtil.EscapeSqlValue(bizCode), PersistUtil.EscapeSqlValue(entityID));
            // Uses depth 0. The as cast yields null if the first result is not a WFInProcess.
            return PersistUtil.GetFirst(new WFInProcess(), whereSql) as WFInProcess;
        }

        /// <summary>
        /// 根据单据类型编码和单据ID删除流转实体,应该不使用
        /// </summary>
        ///<param name="bizCode">单据类型编码。</param>
        ///<param name="entityID">单据ID。</param>
        public void DeleteWFInProces(string bizCode, string entityID)
        {
            string whereSql = string.Format(" bizCode=N'{0}' and entityID=N'{1}' ", PersistUtil.EscapeSqlValue(bizCode), PersistUtil.EscapeSqlValue(entityID));
            IList process = PersistUtil.GetDTOList(new WFInProcess(), whereSql);

            if (process == null || process.Count == 0)
            {
                return;
            }

            // Each matching row is loaded first, then deleted one at a time through the persister.
            foreach (var process1 in process)
            {
                PersistUtil.Delete((WFInProcess)process1);
            }

        }

        /// <summary>
        /// 新增流程实体。
        /// </summary>
        /// <param name="dto">流程实体。</param>
        public void AddWFInProcess(WFInProcess dto)
        {
            PersistUtil.Save(dto);
        }

        public DataTable GetWFInProcess(string bizCode, List<string> entityIDList)
        {
            DataTable DTResult = null;
            int _maxIdsCount = 5000;
            // Splits the IDs into chunks of at most 5000 per query, and the loop runs Count/5000+1
            // times. 12000 IDs give 3 passes of 5000, 5000 and 2000; 10000 IDs also give 3 passes,
            // and the empty third chunk is skipped.
            for (int i = 0; i < entityIDList.Count / _maxIdsCount + 1; i++)
            {
                List<string> item = entityIDList.Skip<string>(i * _maxIdsCount).Take(_maxIdsCount).ToList<string>();
                if (item.Count == 0)
                {
                    continue;
                }
                StringBuilder _sbSql = new StringBuilder("select * from eap_wfinprocess where BizCode='" + PersistUtil.EscapeSqlValue(bizCode) + "' and entityID in (");
                foreach (string s in item)
                {
                    _sbSql.Append("N'");
                    _sbSql.Append(PersistUtil.EscapeSqlValue(s));
                    _sbSql.Append("',");
                }
                // Removes the trailing comma before the list is closed.
                _sbSql.Remove(_sbSql.Length - 1, 1);
                _sbSql.Append(")");
                DataTable DTItem = PersistUtil.GetDataTable(_sbSql.ToString());
                if (DTResult == null)
                {
                    DTResult = DTItem;
                }
                else
                {
                    // Later chunks are merged into the first chunk's table. An empty ID list never
                    // runs a query, so the method returns null.
                    DTResult.Merge(DTItem);
                }
            }
            return DTResult;
        }

        /// <summary>
        /// 获取在途单据查询语句（需要执行）
        /// </summary>
        /// <param name="bizCode"></param>
        /// <returns></returns>
        public string GetInprocessVoucher(string bizCode)
        {

            string insertSql = string.Empty;
            // Builds and returns the query text only; GetInProcess(string) is what runs it.
            insertSql = " select EntityID from eap_wfinprocess where BizCode='" + PersistUtil.EscapeSqlValue(bizCode) + "' ";
            return insertSql;
        }

        /// <summary>
        /// 获取在途中的所有单据
        /// </summary>
        /// <param name="bizCode"></param>
        /// <returns></returns>
        public List<string> GetInProcess(string bizCode)
        {
            var sql = GetInprocessVoucher(bizCode);
            var session = DBSessionFactory.getDBSession();

            var reader = session.getReader(sql);
            var ids = new List<string>();

            using (reader)
            {
                while (reader.Read())
                {
                    // Adds one EntityID per in-process row of this BizCode.
                    ids.Add(reader["EntityId"].ToString());
                }

                reader.Close();
            }

            return ids;

        }

        public List<string> GetInProcess(List<string> taskIds)
        {
            var taskIdStr = String.Join(",", taskIds.Select(s => "'" + PersistUtil.EscapeSqlValue(s) + "'"));
            // Although this is a left join, the filter on b.id keeps only rows that have a
            // matching task. One EntityCode is returned per matching task row, so repeats are
            // possible.
            var sql = @"select a.BizCode,b.EntityID,b.EntityCode from eap_wfinprocess a 
left join eap_wftask b on a.BizCode = b.BizCode and a.EntityID = b.EntityID  
where b.id in (" + taskIdStr + @"); ";
            var session = DBSessionFactory.getDBSession();

            var reader = session.getReader(sql);
            var ids = new List<string>();

            using (reader)
            {
                while (reader.Read())
                {
                    ids.Add(reader["EntityCode"].ToString());
                }

                reader.Close();
            }

            return ids;
        }
    }
}
