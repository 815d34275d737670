/*
 * Reads a report's dimension data by report code for API callers: the dimensions linked to the
 * report's model, with visibility, and the single dimension code the report itself points to. Both
 * methods put the quote-escaped report name into SQL and run it through the DB session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    //维度
    public class RCHKDimensionBP : BusinessVoucherBpBase<RCHKDimensionBE, RCHKDimensionDTO>
    {
        //获取维度
        public List<DimensionsItem> GetDimensionTableForApi(string reportName)
        {
            UFTable uFTable;
            List<DimensionsItem> dimensionsItems = new List<DimensionsItem>();
            // The condition on c.code keeps only rows that match through the report model, and
            // dimensions with isValid = 0 are skipped.
            String sql = @"select a.code as Code,a.name as Name,b.visible as Visible from RCHK_Dimension a 
                                    left join RCHK_Detail_Dimension b on a.id =b.idDimension
                                    left join RCHK_Report c on b.idReportModel = c.idReportModel
                                    where c.code='{0}' and a.isValid<>0";
            sql = string.Format(sql, reportName?.Replace("'", "''"));
            uFTable = DBSessionFactory.getDBSession().findTable(sql);
            if (uFTable != null)
            {
                foreach (DataRow row in uFTable.DataTable.Rows)
                {
                    var Item = new DimensionsItem();
                    Item.key = row["Code"].ToString();
                    Item.title = row["Name"].ToString();
                    // The checked flag is the Visible column's text in lower case; a DBNull
                    // Visible gives an empty string.
                    Item.@checked = row["Visible"].ToString().ToLower();
                    dimensionsItems.Add(Item);
                }
            }

            return dimensionsItems;
        }

        //获取报表中维度
        public string GetDimensionFromReportForApi(string reportName)
        {
            String result = string.Empty;
            String sql = @"select a.code as Code from RCHK_Dimension a 
                                    left join RCHK_Report c on a.id = c.idDimension
                                    where c.code='{0}'";
            sql = string.Format(sql, reportName?.Replace("'", "''"));
            // A null result gives an empty string, and a DBNull value's text is empty as well.
            var val = DBSessionFactory.getDBSession().findValue(sql);
            if (val != null)
            {
                result = val.ToString();
            }
            return result;
        }
    }
}
