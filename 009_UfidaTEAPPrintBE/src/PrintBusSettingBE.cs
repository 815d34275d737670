/*
 * Reads, checks and deletes rows of eap_printbussetting, where a user's print settings are keyed
 * by user, by print directory or template, and by print class. The two lookup methods build a
 * WHERE fragment with escaped values and pass it to GetPrintBusSettingByWhere. That method takes
 * the matching row with the newest ts and maps it into a PrintBusSettingDTO. It fills the detailed
 * print fields only when onlyDyn is false. The IsExist overloads count matches with getCount, and
 * EscapeSql handles every string placed between quotes.
 */
using System;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Print.DTO;
using System.Data;
using System.Data.SqlClient;
using Ufida.T.BAP.BusinessApplication.Voucher;
using Ufida.T.EAP.Data;

namespace Ufida.T.EAP.Print.BE
{
    public class PrintBusSettingBE : BusinessVoucherTemplate<PrintBusSettingDTO>
    {
        public  void  Create()
        {
            throw new NotImplementedException();
        }

        public  void  Delete()
        {
            throw new NotImplementedException();
        }

        public  void  Load()
        {
            throw new NotImplementedException();
        }

        public  void  Update()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Chooses onlyDyn from printclass, compared after ToLower. "BusReportDis" or
        /// "ACCOUNTREPORTDIS" get the full field set, while any other class gets only the identity,
        /// directory, class and DynPropertyString fields. printclass must not be null, because
        /// ToLower runs on it before escaping.
        /// </summary>
        public PrintBusSettingDTO GetPrintBusSettingbyPrintDirName(string userid, string printdirname, string printclass)
        {
            bool onlyDyn = true;
            if (printclass.ToLower() == "busreportdis" || printclass.ToLower() == "accountreportdis")
            {
                onlyDyn = false;
            }
            // The fragment starts with " and " because GetPrintBusSettingByWhere appends it
            // straight after "where 1=1".
            return GetPrintBusSettingByWhere(" and UserId='" + EscapeSql(userid) + "' and printdirname='" + EscapeSql(printdirname) + "' and printclass='" + EscapeSql(printclass) + "'", onlyDyn);
        }


        /// <summary>
        /// Matches on template instead of directory and always asks for the full field set,
        /// whatever printclass is.
        /// </summary>
        public PrintBusSettingDTO GetPrintBusSettingbyTemplateID(string userid, string templateID, string printclass)
        {
            return GetPrintBusSettingByWhere(" and UserId='" + EscapeSql(userid) + "' and TemplateId='" + EscapeSql(templateID) + "' and printclass='" + EscapeSql(printclass) + "'"  , false);
        }


        /// <summary>
        /// where must be empty or begin with " and ", and it runs as given, so any values inside it
        /// must already be escaped. When findTable returns null or no row matches, the result is a
        /// new DTO with default fields, not null.
        /// </summary>
        public PrintBusSettingDTO GetPrintBusSettingByWhere(string where, bool onlyDyn)
        {
            // Sorting by ts descending puts the most recent setting in row 0 when several rows
            // match.
            string sql = "select * from eap_printbussetting where 1=1 " + where + " order by ts desc ";
            UFTable table = DBSessionFactory.getDBSession().findTable(sql);
            PrintBusSettingDTO dto = new PrintBusSettingDTO();
            if (table != null && table.DataTable.Rows.Count > 0)
            {
                dto.ID = table.DataTable.Rows[0]["Id"];
                dto.Code = table.DataTable.Rows[0]["Code"].ToString();
                dto.Name = table.DataTable.Rows[0]["Name"].ToString();
                dto.Ts = table.DataTable.Rows[0]["Ts"].ToString();
                
                dto.UserId = table.DataTable.Rows[0]["userId"];
                dto.TemplateId = table.DataTable.Rows[0]["TemplateId"];
                dto.PrintDirName = table.DataTable.Rows[0]["PrintDirName"].ToString();

                if (!onlyDyn)
                {

                    dto.ClientName = table.DataTable.Rows[0]["ClientName"].ToString();
                    dto.PrinterName = table.DataTable.Rows[0]["PrinterName"].ToString();

                    // int.TryParse sets its out value to 0 on failure, so a non-integer or DBNull
                    // column (its text is empty) reads as 0 instead of throwing.
                    int pageCopies = 0;
                    int.TryParse(table.DataTable.Rows[0]["pageCopies"].ToString(), out pageCopies);
                    dto.PageCopies = pageCopies;

                    int printAllPage = 0;
                    int.TryParse(table.DataTable.Rows[0]["PrintAllPage"].ToString(), out printAllPage);
                    dto.PrintAllPage = printAllPage;

                    dto.PrintPageRange = table.DataTable.Rows[0]["PrintPageRange"].ToString();

                    int printType = 0;
                    int.TryParse(table.DataTable.Rows[0]["PrintType"].ToString(), out printType);
                    dto.PrintType = printType;

                    int printDirection = 0;
                    int.TryParse(table.DataTable.Rows[0]["PrintDirection"].ToString(), out printDirection);
                    dto.PrintDirection = printDirection;

                    int copiesSpacing = 0;
                    int.TryParse(table.DataTable.Rows[0]["CopiesSpacing"].ToString(), out copiesSpacing);
                    dto.CopiesSpacing = copiesSpacing;

                    int printSeparator = 0;
                    int.TryParse(table.DataTable.Rows[0]["PrintSeparator"].ToString(), out printSeparator);
                    dto.PrintSeparator = printSeparator;

                    int collated = 0;
                    int.TryParse(table.DataTable.Rows[0]["Collated"].ToString(), out collated);
                    dto.Collated = collated;

                    int printnum = 0;
                    int.TryParse(table.DataTable.Rows[0]["PrintNum"].ToString(), out printnum);
                    dto.PrintNum = printnum;

                    int pagevouchers = 0;
                    int.TryParse(table.DataTable.Rows[0]["PageVouchers"].ToString(), out pagevouchers);
                    dto.PageVouchers = pagevouchers;

                    int rowsAdaptive = 0;
                    int.TryParse(table.DataTable.Rows[0]["RowsAdaptive"].ToString(), out rowsAdaptive);
                    dto.RowsAdaptive = rowsAdaptive;

                    int fillBlankRows = 0;
                    int.TryParse(table.DataTable.Rows[0]["FillBlankRows"].ToString(), out fillBlankRows);
                    dto.FillBlankRows = fillBlankRows;

                    int fixRows = 0;
                    int.TryParse(table.DataTable.Rows[0]["FixRows"].ToString(), out fixRows);
                    dto.FixRows = fixRows;

                    dto.Printpaper = table.DataTable.Rows[0]["Printpaper"].ToString();
                    dto.Margin = table.DataTable.Rows[0]["Margin"].ToString();
                    dto.BarcodeType = table.DataTable.Rows[0]["BarcodeType"].ToString();

                    int perRows = 0;
                    int.TryParse(table.DataTable.Rows[0]["PerRows"].ToString(), out perRows);
                    dto.PerRows = perRows;

                    dto.LabelSpacings = table.DataTable.Rows[0]["LabelSpacings"].ToString();
                    dto.SetUrl = table.DataTable.Rows[0]["SetUrl"].ToString();

                    int rows = 0;
                    int.TryParse(table.DataTable.Rows[0]["NumRows"].ToString(), out rows);
                    dto.NumRows = rows;

                    int autoRows = 0;
                    int.TryParse(table.DataTable.Rows[0]["AutoRows"].ToString(), out autoRows);
                    dto.AutoRows = autoRows;

                    dto.PrintCfgJson = table.DataTable.Rows[0]["PrintCfgJson"].ToString();
                 
                }
                dto.PrintClass = table.DataTable.Rows[0]["PrintClass"].ToString();
                dto.DynPropertyString = table.DataTable.Rows[0]["DynPropertyString"].ToString();
            }
            return dto;
        }



        public bool IsExistPrintBusSetting(string userid,string printdirname, string printclass)
        {
            int count = DBSessionFactory.getDBSession().getCount("eap_printbussetting", " UserId='" + EscapeSql(userid) + "' and printdirname='" + EscapeSql(printdirname) + "' and printclass='" + EscapeSql(printclass) + "'");
            return count > 0;
        }

        /// <summary>
        /// A null templateid goes through EscapeSql as null, and string.Format writes null as
        /// nothing, giving isnull(templateid,'') = ''. The same happens for an empty templateid.
        /// Either way the query matches rows whose TemplateId is NULL or empty.
        /// </summary>
        public bool IsExistPrintBusSetting(string userid, string templateid, string printdirname, string printclass)
        {
            DBSession session = DBSessionFactory.getDBSession();
            string strWhere = string.Format(" userid = '{0}' and isnull(templateid,'') = '{1}'",EscapeSql(userid),EscapeSql(templateid));
            // A null or empty printdirname or printclass drops that condition. For example,
            // ("u1","t1",null,null) asks whether u1 has any setting for template t1.
            if(!string.IsNullOrEmpty(printdirname))
                strWhere += string.Format(" and printdirname='{0}'", EscapeSql(printdirname));
            if(!string.IsNullOrEmpty(printclass))
                strWhere += string.Format(" and printclass='{0}'", EscapeSql(printclass));
            int count = session.getCount("eap_printbussetting", strWhere);
            return count > 0;
        }
        /// <summary>
        /// Removes the template's settings for every user and class, using the session from
        /// getUserCtrlTranSession rather than getDBSession.
        /// </summary>
        public void DeletePrintBusSettingBytempid(string tempid)
        {
            DBSession session = DBSessionFactory.getUserCtrlTranSession();
            string sql = "delete from eap_printbussetting where TemplateId='" + EscapeSql(tempid) + "'";
            session.executeNonQuery(sql);

        }

        /// <summary>
        /// Doubles each single quote so the value stays inside its '...' literal, so O'Neil becomes
        /// O''Neil. A null value stays null, and concatenating it yields the literal ''.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
