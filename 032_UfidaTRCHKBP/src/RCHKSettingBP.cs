/*
 * Saves and reads user-configurable setting rows in RCHK_Setting, one group per settingType.
 * saveSetting turns the SettingTable rows into a DataTable shaped like the target table, deletes
 * every stored row of that type, then bulk-copies the new rows, so a save replaces the whole
 * group. getSettingList reads the group back as string arrays and tags it with the key and column
 * map for EXPENSE, INCOME or DEPARTMENT. Database errors are rethrown as plain exceptions carrying
 * only the original message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Ufida.T.EAP.Dal;
using Ufida.T.RCHK.DTO.RequestDto;
using Ufida.T.SM.Interface;

namespace Ufida.T.RCHK.BP
{
    public class RCHKSettingBP
    {

        /// <summary>
        /// 保存设置（调用批量保存方法）
        /// </summary>
        /// <param name="st"></param>
        /// <param name="settingType"></param>
        public void saveSetting(SettingTable st, String settingType)
        {
            // Each rowData entry needs at least six values in the order id, code, name, class
            // code, class name, selected. The id and selected strings are converted to int on
            // assignment, so non-numeric text throws.
            DataTable dt = new DataTable("RCHK_Setting");
            dt.Columns.Add(new DataColumn("settingType", typeof(string)));
            dt.Columns.Add(new DataColumn("settingID", typeof(int)));
            dt.Columns.Add(new DataColumn("settingCode", typeof(string)));
            dt.Columns.Add(new DataColumn("settingName", typeof(string)));
            dt.Columns.Add(new DataColumn("settingItemClassCode", typeof(string)));
            dt.Columns.Add(new DataColumn("settingItemClassName", typeof(string)));
            dt.Columns.Add(new DataColumn("isSelected", typeof(int)));
            foreach (string[] rowList in st.rowData)
            {
                DataRow row = dt.NewRow();
                row["settingType"] = settingType;
                row["settingID"] = rowList[0];
                row["settingCode"] = rowList[1];
                row["settingName"] = rowList[2];
                row["settingItemClassCode"] = rowList[3];
                row["settingItemClassName"] = rowList[4];
                row["isSelected"] = rowList[5];
                dt.Rows.Add(row);
            }
            // Delete runs before insert, so an empty rowData simply clears this settingType.
            BatchDelete(settingType);
            batchInsert(dt);
        }


        /// <summary>
        /// 批量插入
        /// </summary>
        /// <param name="dt"></param>
        private static void batchInsert(DataTable dt)
        {
            SqlConnection sqlconn = DBSessionFactory.getUserCtrlTranSession().Conn as SqlConnection;
            using (SqlBulkCopy bulkCopy = new SqlBulkCopy(sqlconn))
            {
                //插入表属性
                bulkCopy.DestinationTableName = "RCHK_Setting";
                bulkCopy.BatchSize = 1000;

                //映射源表和目标表的字段
                foreach (DataColumn c in dt.Columns)
                {
                    bulkCopy.ColumnMappings.Add(c.ColumnName, c.ColumnName);
                }
                //插入
                try
                {
                    bulkCopy.WriteToServer(dt);

                }
                catch (Exception e)
                {
                    // The original exception is replaced by a new one holding only its message.
                    throw new System.Exception("批量插入设置出错：" + e.Message);
                }
                bulkCopy.Close();
            }
        }

        private void BatchDelete(String settingType)
        {
            // Removes every row of this settingType, with quotes doubled inside the literal.
            String sql = "delete from RCHK_Setting where settingType='" + (settingType ?? string.Empty).Replace("'", "''") + "'";
            try
            {
                DBSessionFactory.getUserCtrlTranSession().executeNonQuery(sql);
            }
            catch (Exception e)
            {
                throw new System.Exception("批量删除设置出错：" + e.Message);
            }

        }



        /// <summary>
        /// 获取设置列表
        /// </summary>
        /// <param name="settingType"></param>
        /// <returns></returns>
        public Set getSettingList(String settingType)
        {
            String sql = @"
                            select 
                                settingCode, settingName, isSelected, settingItemClassName 
                            from 
                                RCHK_Setting 
                            where 
                                settingType = '{0}'";
            sql = String.Format(sql, (settingType ?? string.Empty).Replace("'", "''"));
            Set result = new Set();
            try
            {
                DataTable tableResult = DBSessionFactory.getUserCtrlTranSession().findDataTable(sql);
                if (tableResult != null && tableResult.Rows.Count > 0)
                {
                    //封装数据
                    result.settingObjects = new Dictionary<string, SettingTable>();
                    SettingTable settingDetail = new SettingTable();

                    //封装红色部分收支统计范围settingObject
                    if (settingType.ToUpper() == "EXPENSE")
                    {
                        result.key = "fytjfw";
                        //必须与coolite等统一，由于牵扯到前台，暂用此key
                        result.key = "fytjfw";
                        result.show = true;
                        result.settingObjects = new Dictionary<string, SettingTable>();
                        // Positions follow the SELECT order: settingCode 0, settingName 1,
                        // isSelected 2, settingItemClassName 3.
                        settingDetail.columnMaps.Add("key", 0);
                        settingDetail.columnMaps.Add("tj", 1);
                        settingDetail.columnMaps.Add("fylx", 2);
                        settingDetail.columnMaps.Add("sslx", 3);
                        settingDetail.keyColumn = "key";
                    }
                    //封装详情部分收支统计范围settingObject
                    else if (settingType.ToUpper() == "INCOME")
                    {
                        result.key = "srtjfw";
                        result.settingObjects = new Dictionary<string, SettingTable>();
                        settingDetail.columnMaps.Add("key", 0);
                        settingDetail.columnMaps.Add("title", 1);
                        settingDetail.columnMaps.Add("checked", 2);
                        settingDetail.keyColumn = "key";

                    }
                    //封装业务范围settingObject
                    else if (settingType.ToUpper() == "DEPARTMENT")
                    {
                        result.key = "bmtjfw";
                        result.settingObjects = new Dictionary<string, SettingTable>();
                        settingDetail.columnMaps.Add("key", 0);
                        settingDetail.columnMaps.Add("title", 1);
                        settingDetail.columnMaps.Add("checked", 2);
                        settingDetail.keyColumn = "key";
                    }

                    // A settingType other than these three still gets its rows, but with no key
                    // and no column map.
                    foreach (DataRow row in tableResult.Rows)
                    {
                        // Each row becomes a string array in SELECT column order, and DBNull
                        // converts to an empty string.
                        settingDetail.rowData.Add(Array.ConvertAll(row.ItemArray, Convert.ToString));
                    }
                    result.settingObjects.Add("default", settingDetail);

                }
                return result;
            }
            catch (Exception e)
            {
                throw new System.Exception("获取设置信息出错：" + e.Message);
            }
        }

    }
}
