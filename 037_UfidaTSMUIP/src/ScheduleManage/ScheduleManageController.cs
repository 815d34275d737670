/*
 * Exposes AjaxPro methods that list scheduled jobs, return one job, list a job's log and run a
 * job, sending DataTables back as JSON arrays of string-valued objects. The job list is kept in
 * memory cache under the current user name and account number plus "_SCHEDULEMANAGE".
 * GetScheduleList refreshes that entry, and GetSchedule reads it, loading it first if it is
 * absent. With no current user, both of these methods return an empty string. Running a job goes
 * through a service instance bound to the task server instead of field sm.
 */
using AjaxPro;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Web;
using System.Web.Script.Serialization;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Server;
using System.Data;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.DataStruct.SystemVo;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.VCache;
using Ufida.T.SM.Interface;

namespace Ufida.T.SM.UIP.ScheduleManage
{
    [AjaxNamespace("ScheduleManageController")]
    public class ScheduleManageController
    {
        private IScheduleManage sm = ServiceFactory.getService<IScheduleManage>();
        private const string SCHEDULEMANAGE_CACHENAME = "_SCHEDULEMANAGE";
        private static ILog log = LogManager.GetLogger("ScheduleManage");

        [AjaxMethod]
        public string GetScheduleList()
        {
            string strRes = string.Empty;
            string cacheKey = GetKey();
            if (!string.IsNullOrEmpty(cacheKey))
            {
                DataTable dt = new DataTable();
                dt = sm.GetSchedules(true);
                // The timeStrFormat column is added before caching, so later GetSchedule calls see
                // it too.
                AddTimeStrFormatColumn(ref dt);

                // Each list call replaces any cached entry with the current rows, and GetSchedule
                // reads that entry.
                if (IsExistCache(cacheKey))
                {
                    ClearCache(cacheKey);
                }
                AddCache(cacheKey, dt);
                strRes = ConvertToJsonStr(dt);
            }

            return strRes;
        }

        /// <summary>
        /// A null or empty name skips FilterInfo.FilterParameter but is still passed to
        /// GetScheduleLog.
        /// </summary>
        [AjaxMethod]
        public string GetScheduleLogList(string scheduleName)
        {
            if (!string.IsNullOrEmpty(scheduleName))
            {
                FilterInfo.FilterParameter(scheduleName);
            }

            DataTable dt = sm.GetScheduleLog(scheduleName);
            return ConvertToJsonStr(dt);
        }

        /// <summary>
        /// When the cache is empty, it is filled from GetSchedules(false) without a timeStrFormat
        /// column. The result uses the cached columns and holds only the rows whose id equals
        /// scheduleID.
        /// </summary>
        [AjaxMethod]
        public string GetSchedule(int scheduleID)
        {
            string strRes = string.Empty;
            string cacheKey = GetKey();
            if (!string.IsNullOrEmpty(cacheKey))
            {
                if (!IsExistCache(cacheKey))
                {
                    AddCache(cacheKey, sm.GetSchedules(false));
                }
                DataTable dt = GetCacheItem(cacheKey).Clone();
                GetCacheItem(cacheKey).Select("id = " + scheduleID.ToString()).CopyToDataTable(dt, LoadOption.Upsert);
                strRes = ConvertToJsonStr(dt);
            }

            return strRes;
        }

        [AjaxMethod]
        public void ExecSchedule(string scheduleName)
        {
            try
            {
                if (!string.IsNullOrEmpty(scheduleName))
                {
                    FilterInfo.FilterParameter(scheduleName);
                }
                // The task server is addressed as "host:port" built from ServerConstants.
                var task = ServiceFactory.getService<IScheduleManage>(new CallParas(ServerConstants.taskServer + ":" + ServerConstants.TaskPort.ToString()));
                task.ExecSchedule(scheduleName);
            }
            catch (System.Exception ex)
            {
                // Logs the stack trace, then rethrows so the Ajax caller sees the failure.
                log.Error(ex.StackTrace);
                throw ex;
            }
        }

        /// <summary>
        /// Each cell is turned into its ToString text, so a row with id 3 becomes {"id":"3",...}. A
        /// null table, or any exception while building, returns "{}" instead of an array.
        /// </summary>
        private string ConvertToJsonStr(DataTable dt)
        {
            string jsonstr = "{}";
            try
            {
                if (dt != null)
                {
                    JavaScriptSerializer js = new JavaScriptSerializer();
                    js.MaxJsonLength = int.MaxValue;
                    ArrayList list = new ArrayList();
                    foreach (DataRow dr in dt.Rows)
                    {
                        Dictionary<string, Object> item = new Dictionary<string, Object>();
                        foreach (DataColumn dc in dt.Columns)
                        {
                            item.Add(dc.ColumnName, dr[dc.ColumnName].ToString());
                        }
                        list.Add(item);
                    }
                    jsonstr = js.Serialize(list);
                }
            }
            catch
            {
            }
            return jsonstr;
        }

        private bool IsExistCache(string key)
        {
            return CacheManager.HasCache(key + SCHEDULEMANAGE_CACHENAME);
        }

        private void ClearCache(string key)
        {
            CacheManager.RemoveCache(key + SCHEDULEMANAGE_CACHENAME);
        }

        /// <summary>
        /// Wraps the table in a UFTable and removes any old entry. It then adds the table to the
        /// memory cache named by the full key and stores that cache back.
        /// </summary>
        private void AddCache(string key, DataTable dt)
        {
            string cacheKey = key + SCHEDULEMANAGE_CACHENAME;
            Ufida.T.EAP.Data.UFTable ut = new Ufida.T.EAP.Data.UFTable();
            ut.DataTable = dt;
            ClearCache(key);
            ICache instance = CacheManager.getMemoryCache(cacheKey);
            instance.Add(cacheKey, ut);
            CacheManager.SetMemoryCache(cacheKey, instance);
        }

        private DataTable GetCacheItem(string key)
        {
            string cacheKey = key + SCHEDULEMANAGE_CACHENAME;

            // Assumes the entry exists and holds a UFTable; both callers run IsExistCache or
            // AddCache first.
            return (CacheManager.getMemoryCache(cacheKey)[cacheKey] as Ufida.T.EAP.Data.UFTable).DataTable;
        }

        /// <summary>
        /// Returns empty when there is no current context or user.
        /// </summary>
        private string GetKey()
        {
            string key = string.Empty;
            if (TPContext.Current != null
                && TPContext.Current.User != null)
            {
                key = TPContext.Current.User.UserName + "_" + TPContext.Current.User.AccountNum;
            }
            return key;
        }

        /// <summary>
        /// Acts only when timeStr exists and timeStrFormat does not, so a second call on the same
        /// table changes nothing.
        /// </summary>
        private void AddTimeStrFormatColumn(ref DataTable dt)
        {
            if (dt.Columns.Contains("timeStr") && !dt.Columns.Contains("timeStrFormat"))
            {
                dt.Columns.Add("timeStrFormat");
                if(dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        row["timeStrFormat"] = FormatTimeStr(row["timeStr"].ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Turns a '|'-separated schedule string into Chinese text. When the first field is "2",
        /// fields 1 to 3 are read as run time, range start and range end, so such a string needs at
        /// least four fields. For example, "2|08:00||" gives "每天的 08:00 运行，时间范围不限", and
        /// "2|08:00|a|b" gives "从 a 到 b 的时间范围内每天的 08:00 运行". Any other first field returns the
        /// input unchanged.
        /// </summary>
        private string FormatTimeStr(string strTimeStr)
        {
            string strRes = string.Empty;
            string[] arrStrTime = strTimeStr.Split('|');

            if (arrStrTime.Length > 0)
            {
                if (arrStrTime[0] == "2")
                {
                    if (!string.IsNullOrEmpty(arrStrTime[2]) || !string.IsNullOrEmpty(arrStrTime[3]))
                    {
                        if (!string.IsNullOrEmpty(arrStrTime[2]) && !string.IsNullOrEmpty(arrStrTime[3]))
                        {
                            strRes += "从 " + arrStrTime[2] + " 到 " + arrStrTime[3] + " 的时间范围内";
                        }
                        else if (!string.IsNullOrEmpty(arrStrTime[2]))
                        {
                            strRes += "在 " + arrStrTime[2] + " 之后，";
                        }
                        else
                        {
                            strRes += "在 " + arrStrTime[3] + " 之前，";
                        }
                    }

                    strRes += "每天的 " + arrStrTime[1] + " 运行";

                    if (string.IsNullOrEmpty(arrStrTime[2]) && string.IsNullOrEmpty(arrStrTime[3]))
                    {
                        strRes += "，时间范围不限";
                    }
                }
                else
                {
                    strRes = strTimeStr;
                }
            }

            return strRes;
        }
    }
}
