/*
 * Loads setting rows from RCHK_TargetManagement and RCHK_Setting into Set objects and saves edited
 * sets back. Both reads go through Rows, which turns a query result into one string-valued
 * SettingTable. saveAllSetting walks every table of every set and routes each one by the set's
 * key.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.RCHK.BP;
using Ufida.T.RCHK.DTO;
using Ufida.T.RCHK.DTO.RequestDto;
using Ufida.T.RCHK.Interface;

namespace Ufida.T.RCHK.Service
{
    /// <summary>
    /// 经营分析设置：032 的 RCHKSettingBP 实现 ISettingOperation；保存交给 RCHKSettingBP / RCHKTargetManagementBP 的批量保存
    /// </summary>
    public class SettingOperation : RCHKSettingBP, ISettingOperation
    {
        public Set getTargetManagementList()
        {
            return Rows("mbgl", "select idDepartment, DepartmentCode, DepartmentName, iYear, iMonth, dValue from RCHK_TargetManagement");
        }

        public Set GetInitData(string key)
        {
            // The one-argument form reads the PERSON settings with no extra filter.
            return GetInitData(key, "PERSON", string.Empty);
        }

        /// <summary>
        /// 某类设置的初始数据(refDepartment)；where 为调用方给定的附加条件
        /// </summary>
        public Set GetInitData(string key, string settingType, string where)
        {
            // where is appended as text straight after the settingType condition, so a non-empty
            // value must begin with its own connector, e.g. " and isSelected=1".
            return Rows(key, "select settingID, settingCode, settingName, settingItemClassCode, settingItemClassName, isSelected from RCHK_Setting where settingType=@type " + where, new SqlParameter("@type", settingType));
        }

        /// <summary>
        /// 各项设置的设置表：键为设置类型("mbgl" 为目标管理)
        /// </summary>
        public void saveAllSetting(YlfxRequestContext paras)
        {
            foreach (Set set in (paras.settings ?? new Dictionary<string, Set>()).Values)
            {
                foreach (KeyValuePair<string, SettingTable> st in set.settingObjects ?? new Dictionary<string, SettingTable>())
                {
                    // Only sets keyed "mbgl" go to the target-management save. Every other key
                    // goes to the inherited saveSetting, along with each table's dictionary key.
                    if (set.key == "mbgl") new RCHKTargetManagementBP().saveSetting(st.Value, st.Key);
                    else saveSetting(st.Value, st.Key);
                }
            }
        }

        public void PersonSaveSetting(YlfxRequestContext paras)
        {
            saveAllSetting(paras);
        }

        private static Set Rows(string key, string sql, params SqlParameter[] parameters)
        {
            DataTable dt = DBSessionFactory.getDBSession().findDataTable(sql, parameters);
            // The first selected column (idDepartment or settingID) becomes the key column, so a
            // query's column order decides which value identifies a row.
            SettingTable table = new SettingTable { keyColumn = dt.Columns[0].ColumnName };
            foreach (DataColumn c in dt.Columns) table.columnMaps.Add(c.ColumnName, c.Ordinal);
            table.rowData.AddRange(dt.Rows.Cast<DataRow>().Select(r => r.ItemArray.Select(System.Convert.ToString).ToArray()));
            // The table is filed under "mbgl" for the target list and under "refDepartment" for
            // any other key. For example, GetInitData("abc") yields a Set keyed "abc" holding one
            // "refDepartment" table.
            return new Set { key = key, show = true, settingObjects = new Dictionary<string, SettingTable> { { key == "mbgl" ? key : "refDepartment", table } } };
        }
    }
}
