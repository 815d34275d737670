/*
 * Reads and writes an organization binding record kept as name/value rows in eap_accinformation,
 * one row per name constant. FindOrgRelationDTO fetches all six rows in one query and maps them
 * onto a CSPOrgRelationDTO, turning stored state text into CSPOrgBindState. The update methods
 * build one UPDATE per field and send them as a single batch through CSPCommonBE, so they commit
 * or roll back together. A separate row holds the last connect time and has its own read and write
 * methods. Every UPDATE only changes rows that already exist; nothing here inserts a missing name.
 */
using System;

using System.Data;

using Ufida.T.EAP.DALREVIK.DTO;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Logging;

namespace Ufida.T.EAP.DALREVIK.BE
{
    public class CSPOrgBE
    {
        #region 常量定义
        /// <summary>
        /// Values of the name column; the query and the updates match rows by these exact strings.
        /// </summary>
        private const string CSPORGID = "CSPOrgId";
        private const string CSPORGSTATE = "CSPOrgState";
        private const string CSPORGNAME = "CSPOrgName";
        private const string CSPORGKEY = "CSPOrgKey";
        private const string CSPACCOUNTID = "CSPAccountId";
        private const string CSPLASTUPDATETIME = "CSPLastUpdateTime";
        #endregion

        /// <summary>
        /// Kept outside the org relation DTO and used only by the connect time methods.
        /// </summary>
        private const string CSPAPPLASTCONNECTTIME = "CSPAppLastConnectTime";

        public CSPOrgRelationDTO FindOrgRelationDTO(string dsName)
        {
            string sql = "select name, value from eap_accinformation where  name in ('{0}','{1}','{2}','{3}','{4}','{5}')";
            sql = string.Format(sql, CSPORGID, CSPORGSTATE, CSPORGNAME, CSPORGKEY, CSPACCOUNTID, CSPLASTUPDATETIME);

            DataTable dt = CSPCommonBE.GetUserCtrlDataTable(dsName, sql);

            CSPOrgRelationDTO orgRelationDTO = new CSPOrgRelationDTO();

            // No session or no rows gives a DTO whose only set value is BindState ToBind;
            // CSPOrgObj is not created on this path, so callers must check it before reading org
            // fields.
            if (dt == null || dt.Rows.Count == 0)
            {
                orgRelationDTO.BindState = CSPOrgBindState.ToBind;
                return orgRelationDTO;
            }

            orgRelationDTO.CSPOrgObj = new CSPOrgDTO();

            // Names are compared case-insensitively and unknown names are ignored; a missing row
            // leaves its property at the DTO default.
            foreach (DataRow dr in dt.Rows)
            {
                string name = dr["name"].ToString();
                // A database NULL becomes an empty string, which the state and time branches treat
                // as unset.
                string value = dr["value"] == DBNull.Value ? "" : dr["value"].ToString();

                if (name.Equals(CSPORGID, StringComparison.CurrentCultureIgnoreCase))
                {
                    orgRelationDTO.CSPOrgObj.OrgId = value;
                }
                else if (name.Equals(CSPORGNAME, StringComparison.CurrentCultureIgnoreCase))
                {
                    orgRelationDTO.CSPOrgObj.OrgName = value;
                }
                else if (name.Equals(CSPORGKEY, StringComparison.CurrentCultureIgnoreCase))
                {
                    orgRelationDTO.CSPOrgObj.OrgKey = value;
                }
                else if (name.Equals(CSPACCOUNTID, StringComparison.CurrentCultureIgnoreCase))
                {
                    orgRelationDTO.CSPOrgObj.OrgAccountId = value;
                }
                else if (name.Equals(CSPORGSTATE, StringComparison.CurrentCultureIgnoreCase))
                {
                    // 之前版本放的state是描述符的ID，这里需要兼容
                    try
                    {
                        // Empty text means ToBind. Enum.Parse ignores case, so stored "aready"
                        // gives Aready, while text it rejects drops into the catch.
                        orgRelationDTO.BindState = string.IsNullOrEmpty(value) ? CSPOrgBindState.ToBind : (CSPOrgBindState)Enum.Parse(typeof(CSPOrgBindState), value, true);
                    }
                    catch
                    {
                        // Fixed ID strings are mapped to states here; any other text that did not
                        // parse becomes ToBind.
                        if (value.Equals("F7BCD7CC-3EC5-4409-A2A9-CA0335D251D2", StringComparison.CurrentCultureIgnoreCase))
                        {
                            orgRelationDTO.BindState = CSPOrgBindState.UnBind;
                        }
                        else if (value.Equals("06578B2F-1657-48E1-96D0-1C8CD314A3CC", StringComparison.CurrentCultureIgnoreCase))
                        {
                            orgRelationDTO.BindState = CSPOrgBindState.ToBind;
                        }
                        else if (value.Equals("A8FFC779-EA45-4FB4-A920-716286368D8B", StringComparison.CurrentCultureIgnoreCase))
                        {
                            orgRelationDTO.BindState = CSPOrgBindState.Aready;
                        }
                        else
                        {
                            // 默认为ToBind，易于自检进行修复
                            orgRelationDTO.BindState = CSPOrgBindState.ToBind;
                        }
                    }
                }
                else if (name.Equals(CSPLASTUPDATETIME, StringComparison.CurrentCultureIgnoreCase))
                {
                    // Empty text gives the current time. Stored text comes from string.Format
                    // under the current culture, so DateTime.Parse reads it back under the same
                    // culture settings; unreadable text throws out of the method.
                    orgRelationDTO.LastUpdateTime = string.IsNullOrEmpty(value) ? DateTime.Now : DateTime.Parse(value);
                }

            }
            return orgRelationDTO;
        }

        /// <summary>
        /// Needs dto.CSPOrgObj to be set. Builds six UPDATE statements, each ending in a semicolon,
        /// and joins them with spaces into one batch.
        /// </summary>
        public void UpdateOrgRelationDTO(string dsName, CSPOrgRelationDTO dto)
        {
            // 注意此处是用eap_accinformation表，不能使用eap_appaccinformation表，因为那个表配置之后有缓存
            string itemFormat = @"Update eap_accinformation set value='{0}' where name='{1}';";
            string orgIdSql = string.Format(itemFormat, CSPCommonBE.EscapeSqlValue(dto.CSPOrgObj.OrgId), CSPORGID);
            // BindState is formatted as its enum member name, for example ToBind, which
            // FindOrgRelationDTO parses back.
            string stateSql = string.Format(itemFormat, dto.BindState, CSPORGSTATE);
            string nameSql = string.Format(itemFormat, CSPCommonBE.EscapeSqlValue(dto.CSPOrgObj.OrgName), CSPORGNAME);
            string keySql = string.Format(itemFormat, CSPCommonBE.EscapeSqlValue(dto.CSPOrgObj.OrgKey), CSPORGKEY);
            string accIdSql = string.Format(itemFormat, CSPCommonBE.EscapeSqlValue(dto.CSPOrgObj.OrgAccountId), CSPACCOUNTID);
            string lastUpdateTimeSql = string.Format(itemFormat, dto.LastUpdateTime, CSPLASTUPDATETIME);

            string sql = "{0} {1} {2} {3} {4} {5}";
            sql = string.Format(sql, orgIdSql, stateSql, nameSql, keySql, accIdSql, lastUpdateTimeSql);

            CSPCommonBE.ExecuteUserCtrlTranSql(dsName, sql);
        }

        /// <summary>
        /// Changes only the name, state and account id rows; org id, key and last update time keep
        /// their stored values.
        /// </summary>
        public void UpdateOrgRelationDTO(string dsName, string orgName, CSPOrgBindState bindState, string orgAccountId)
        {
            // 注意此处是用eap_accinformation表，不能使用eap_appaccinformation表，因为那个表配置之后有缓存
            string itemFormat = @"Update eap_accinformation set value='{0}' where name='{1}';";
            string nameSql = string.Format(itemFormat, CSPCommonBE.EscapeSqlValue(orgName), CSPORGNAME);
            string stateSql = string.Format(itemFormat, bindState, CSPORGSTATE);
            string accIdSql = string.Format(itemFormat, CSPCommonBE.EscapeSqlValue(orgAccountId), CSPACCOUNTID);

            string sql = "{0} {1} {2}";
            sql = string.Format(sql, nameSql, stateSql, accIdSql);

            CSPCommonBE.ExecuteUserCtrlTranSql(dsName, sql);
        }

        public DateTime? GetCSPAppLastConnectTime(string dsName)
        {
            string sql = string.Format("select value from eap_accinformation where  name ='{0}'", CSPAPPLASTCONNECTTIME);

            DataTable dt = CSPCommonBE.GetUserCtrlDataTable(dsName, sql);

            // Returns null when there is no session, no row, or a NULL or empty value; otherwise
            // the stored text is passed to DateTime.Parse, which throws if it cannot read it.
            if (dt == null || dt.Rows.Count == 0)
            {
                return null;
            }

            if (dt.Rows[0][0] == DBNull.Value || dt.Rows[0][0] == null || string.IsNullOrEmpty(dt.Rows[0][0].ToString()))
            {
                return null;
            }
            else
            {
                return DateTime.Parse(dt.Rows[0][0].ToString());
            }
        }

        public void UpdateCSPAppLastConnectTime(string dsName, DateTime time)
        {
            // 注意此处是用eap_accinformation表，不能使用eap_appaccinformation表，因为那个表配置之后有缓存
            string itemFormat = @"Update eap_accinformation set value='{0}' where name='{1}';";
            // time.ToString() uses the current culture, matching the DateTime.Parse in
            // GetCSPAppLastConnectTime.
            string orgIdSql = string.Format(itemFormat, time.ToString(), CSPAPPLASTCONNECTTIME);

            CSPCommonBE.ExecuteUserCtrlTranSql(dsName, orgIdSql);
        }
    }
}
