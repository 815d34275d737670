/*
 * Reads, upserts and deletes string settings in eap_WFOptionSetting. Get filters on name, bizCode
 * and nodeId, while GetSettingValue filters on name and nodeId only. Updata inserts or updates a
 * row in one batch, and DelSettingValue removes every row of a node. All values pass through
 * EscapeSql, which doubles single quotes.
 */
using System;
using System.Data;
using System.Linq;
using Ufida.T.EAP.DataStruct.QueryAssistant;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.WF.DTO;

namespace Ufida.T.EAP.WF.BE
{
    public class WFOptionSettingBE
    {
        //获取设置
        public string Get(string name, string bizCode, string nodeId)
        {
            // All three keys must match, and only the first returned row is used.
            string sql = string.Format("select [data] from eap_WFOptionSetting where name='{0}' and bizCode='{1}' and nodeId='{2}'", EscapeSql(name), EscapeSql(bizCode), EscapeSql(nodeId));
            DataTable dt = PersistUtil.GetDataTable(sql);
            if (dt.Rows.Count > 0)
            {
                // A DBNull in data converts to an empty string, so a missing row and a null value
                // look the same to callers.
                return dt.Rows[0]["data"].ToString();
            }
            else
            {
                return string.Empty;
            }
        }
        //更新 存在即更新，不存在则插入
        public bool Updata(string bizCode, string name, string nodeId, string value)
        {
            // A single IF EXISTS batch updates the matching row or inserts a new one. It returns
            // ExecuteSql's result, and the value is written as a non-Unicode literal.
            string sql =string.Format(" if exists (select 1 from eap_WFOptionSetting where [name]='{0}' and bizCode='{1}' and nodeId='{2}') " +
                            " update eap_WFOptionSetting set[Data] = '{3}' where [name] = '{0}' " +
                            "and bizCode = '{1}' and nodeId = '{2}' " +
                            " else "+
                            " insert into eap_WFOptionSetting(BizCode,[Name],[Data],NodeId) values('{1}','{0}','{3}','{2}')",EscapeSql(name),EscapeSql(bizCode),EscapeSql(nodeId),EscapeSql(value));    
            return PersistUtil.ExecuteSql(sql);
        }

        /// <summary>
        /// 新增：获取工作流审核的配置信息
        /// </summary>
        /// <param name="name"></param>
        /// <param name="nodeId"></param>
        /// <returns></returns>
        public string GetSettingValue(string name, string nodeId)
        {
            // Without bizCode, several rows can match, and the first row returned wins.
            string sql = string.Format("select [data] from eap_WFOptionSetting where name='{0}' and nodeId='{1}'", EscapeSql(name), EscapeSql(nodeId));
            DataTable dt = PersistUtil.GetDataTable(sql);
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0]["data"].ToString();
            }
            else
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// 新增：删除工作流审核的配置信息
        /// </summary>
        /// <param name="nodeId"></param>
        /// <returns></returns>
        public bool DelSettingValue(string nodeId)
        {
            // Deletes every setting of the node across all names and bizCodes.
            string sql = string.Format("delete from eap_WFOptionSetting where nodeId='{0}'", EscapeSql(nodeId));
            return PersistUtil.ExecuteSql(sql);
        }

        private static string EscapeSql(object value)
        {
            return value?.ToString().Replace("'", "''");
        }
    }
}
