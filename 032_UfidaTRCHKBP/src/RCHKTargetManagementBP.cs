/*
 * Stores department targets per year and month in RCHK_TargetManagement, using the same
 * replace-by-type pattern as RCHKSettingBP. saveSetting converts the SettingTable rows into a
 * typed DataTable, BatchDelete removes every stored row of the settingType, and batchInsert
 * bulk-copies the new rows. Errors from either step are rethrown as plain exceptions carrying only
 * the original message.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Ufida.T.EAP.Dal;
using Ufida.T.RCHK.DTO.RequestDto;
using Ufida.T.SM.Interface;

namespace Ufida.T.RCHK.BP
{
    public class RCHKTargetManagementBP
    {

        /// <summary>
        /// 保存设置（调用批量保存方法）
        /// </summary>
        /// <param name="st"></param>
        /// <param name="settingType"></param>
        public void saveSetting(SettingTable st, String settingType)
        {
            // Each rowData entry needs six values: department id, code, name, year, month and
            // value. Id, year and month convert to int and value to decimal on assignment, so
            // non-numeric text throws.
            DataTable dt = new DataTable("RCHK_TargetManagement");
            dt.Columns.Add(new DataColumn("settingType", typeof(string)));
            dt.Columns.Add(new DataColumn("idDepartment", typeof(int)));
            dt.Columns.Add(new DataColumn("DepartmentCode", typeof(string)));
            dt.Columns.Add(new DataColumn("DepartmentName", typeof(string)));
            dt.Columns.Add(new DataColumn("iYear", typeof(int)));
            dt.Columns.Add(new DataColumn("iMonth", typeof(int)));
            dt.Columns.Add(new DataColumn("dValue", typeof(decimal)));
            foreach (string[] rowList in st.rowData)
            {
                DataRow row = dt.NewRow();
                row["settingType"] = settingType;
                row["idDepartment"] = rowList[0];
                row["DepartmentCode"] = rowList[1];
                row["DepartmentName"] = rowList[2];
                row["iYear"] = rowList[3];
                row["iMonth"] = rowList[4];
                row["dValue"] = rowList[5];
                dt.Rows.Add(row);
            }
            // Delete runs before insert, so a save replaces all targets of this type and an empty
            // rowData clears them.
            BatchDelete(settingType);
            batchInsert(dt);
        }


        /// <summary>
        /// 批量插入
        /// </summary>
        /// <param name="dt"></param>
        private static void batchInsert(DataTable dt)
        {
            // Bulk copy runs on the user session's connection, 1000 rows per batch, with columns
            // mapped by identical name.
            SqlConnection sqlconn = DBSessionFactory.getUserCtrlTranSession().Conn as SqlConnection;
            using (SqlBulkCopy bulkCopy = new SqlBulkCopy(sqlconn))
            {
                //插入表属性
                bulkCopy.DestinationTableName = "RCHK_TargetManagement";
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
                    throw new System.Exception("批量插入目标管理出错：" + e.Message);
                }
                bulkCopy.Close();
            }
        }

        private void BatchDelete(String settingType)
        {
            // Quotes in settingType are doubled inside the literal.
            String sql = "delete from RCHK_TargetManagement where settingType='" + (settingType ?? string.Empty).Replace("'", "''") + "'";
            try
            {
                DBSessionFactory.getUserCtrlTranSession().executeNonQuery(sql);
            }
            catch (Exception e)
            {
                throw new System.Exception("批量删除目标管理出错：" + e.Message);
            }

        }
    }
}
