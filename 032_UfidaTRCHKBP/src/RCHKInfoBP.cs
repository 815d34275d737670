/*
 * Reads RCHK_Info rows. GetInfoValue returns one Content by code for the square-bracket
 * substitution in the analysis model, and GetInfoTableForApi lists a report's info rows as
 * warning-value items with a numeric value.
 */
using System;
using System.Collections.Generic;
using Ufida.T.RCHK.BE;
using Ufida.T.RCHK.DTO;
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;
using Ufida.T.BAP.BusinessApplication;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Dal;
using System.Data;
using Ufida.T.RCHK.DTO.RequestDto;

namespace Ufida.T.RCHK.BP
{
    public class RCHKInfoBP 
    {

        /// <summary>
        /// 获取基础信息值
        /// </summary>
        /// <param name="infoCode"></param>
        /// <returns></returns>
        internal string GetInfoValue(string infoCode)
        {
            string result = string.Empty;
            string sql = @"SELECT [Content]
                                    FROM [RCHK_Info]
                                    WHERE [code] = '{0}'";
            sql = string.Format(sql, infoCode?.Replace("'", "''"));
            // The query runs twice. A null or DBNull result gives an empty string.
            if (DBSessionFactory.getDBSession().findValue(sql) != System.DBNull.Value)
            {
                return DBSessionFactory.getDBSession().findValue(sql)?.ToString() ?? result;
            }
            return result;
        }

        public List<WarningvalueItem> GetInfoTableForApi(string reportName)
        {
            UFTable uFTable;
            List<WarningvalueItem> warningvalue = new List<WarningvalueItem>();
            String sql = @"SELECT [Code],[Name],[Content],[infoType]
                                    FROM [RCHK_Info]
                                    WHERE [reportName] = '{0}'";
            sql = string.Format(sql, reportName?.Replace("'", "''"));
            uFTable = DBSessionFactory.getDBSession().findTable(sql);
            if (uFTable != null)
            {
                foreach (DataRow row in uFTable.DataTable.Rows)
                {
                    var Item = new WarningvalueItem();
                    Item.key = row["Code"].ToString();
                    Item.title = row["Name"].ToString();
                    // Content becomes a decimal only when its text is non-empty, so DBNull leaves
                    // value unset; non-numeric text makes Convert.ToDecimal throw.
                    if (row["Content"] != null && row["Content"].ToString() != string.Empty)
                    {
                        Item.value = Convert.ToDecimal(row["Content"]);
                    }
                    // DBNull passes this check, and its text becomes an empty type.
                    if (row["infoType"] != null)
                    {
                        Item.type = row["infoType"].ToString();
                    }
                    warningvalue.Add(Item);
                }
            }
            return warningvalue;
        }
    }
}
