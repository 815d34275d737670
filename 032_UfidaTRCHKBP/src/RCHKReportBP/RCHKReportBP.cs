/*
 * Saves display settings for RCHK reports: which reports and dimensions are visible, warning
 * texts, saved search items, and each user's theme. GetReportByCode looks up a report DTO by its
 * code, and SaveTheme uses it to get the report ID. SaveSearchItem and SaveTheme replace a user's
 * earlier row by deleting it first and then inserting the new one. Every string value goes through
 * AddStringParameter, which binds it as a string parameter. Each save method gets its own session
 * from DBSessionFactory.
 */
using Ufida.T.EAP.Domains;
using System;
using System.Collections.Generic;
using System.Data;
using Ufida.T.RCHK.BE;
using Ufida.T.RCHK.DTO;
using Ufida.T.EAP.Dal.Base;
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;
using System.Collections;
using Ufida.T.RCHK.BusinessRules;
using Ufida.T.RCHK.DTO.RequestDto;
using Ufida.T.EAP.Dal;

namespace Ufida.T.RCHK.BP.RCHKReportBP
{
    public class RCHKReportBP : BusinessVoucherBpBase<RCHKReportBE, RCHKReportDTO>
    {
        /// <summary>
        /// Report code that SaveTheme uses when it is given no report name.
        /// </summary>
        private readonly string FundReportName = "FundAnalysis";

        public RCHKReportDTO GetReportByCode(string reportNmae)
        {
            // The empty DTO only tells the persister which type to search by code. The result is
            // cast with "as", so a result of another type comes back as null.
            return new NewDTOPersister().SearchByCode(new RCHKReportDTO(), reportNmae) as RCHKReportDTO;
        }

        /// <summary>
        /// Each list item is read as a Set with "as". Its key is used three ways: as the report
        /// code in RCHK_Report, as the report model code in the dimension update, and as the
        /// reportName in RCHK_Info. For each Set, the report's visibility is written first, then
        /// each dimension's checked state, then each warning value.
        /// </summary>
        public void SaveSettings(IList settingListDTO)
        {
            DBSession dbs = DBSessionFactory.getDBSession();
            string visibleSql = string.Empty;
            string cidValueSql = string.Empty;
            string dimensionSql = string.Empty;
            string warningSql = string.Empty;

            for (int i = 0; i < settingListDTO.Count; i++)
            {
                Set set = settingListDTO[i] as Set;
                if (set.show == true)
                {
                    visibleSql = "update RCHK_Report set visible=1 where code=@key";
                }
                else
                {
                    visibleSql = "update RCHK_Report set visible=0 where code=@key";
                }
                DBParameterCollection visibleParams = DBParameterCollection.Create();
                AddStringParameter(visibleParams, "key", set.key);
                dbs.executeNonQuery(visibleSql, visibleParams);

                // A Set with no dimensions skips straight to its warning values.
                if (set.dimensions!= null)
                {
                    for (int j = 0; j < set.dimensions.Count; j++)
                    {
                        // The check ignores case, so "True" or "TRUE" sets visible=1. Any other
                        // text, including "false" or an empty string, sets visible=0.
                        if (set.dimensions[j].@checked.ToLower() == "true")
                        {
                            // Both updates use the same keys but match differently. The first
                            // matches detail-dimension rows through the report's code (r.code).
                            // The second matches report rows through the report model's code
                            // (rm.code).
                            cidValueSql = "update dd set dd.visible=1 from RCHK_Detail_Dimension dd left join RCHK_Dimension d on dd.idDimension=d.id left join RCHK_Reportmodel rm on dd.idReportModel=rm.id left join RCHK_Report r on rm.id= r.idReportModel where r.code=@reportKey and d.code=@dimensionKey";
                            dimensionSql = "update r set r.visible=1 from RCHK_Report r left join RCHK_Dimension d on d.id=r.idDimension left join RCHK_Reportmodel rm on r.idReportModel=rm.id where rm.code=@reportKey and d.code=@dimensionKey";


                        }
                        else
                        {
                            cidValueSql = "update dd set dd.visible=0 from RCHK_Detail_Dimension dd left join RCHK_Dimension d on dd.idDimension=d.id left join RCHK_Reportmodel rm on dd.idReportModel=rm.id left join RCHK_Report r on rm.id= r.idReportModel where r.code=@reportKey and d.code=@dimensionKey";
                            dimensionSql = "update r set r.visible=0 from RCHK_Report r left join RCHK_Dimension d on d.id=r.idDimension left join RCHK_Reportmodel rm on r.idReportModel=rm.id where rm.code=@reportKey and d.code=@dimensionKey";

                        }
                        // Each statement gets its own parameter collection, and both collections
                        // carry the same report key and dimension key.
                        DBParameterCollection cidValueParams = DBParameterCollection.Create();
                        AddStringParameter(cidValueParams, "reportKey", set.key);
                        AddStringParameter(cidValueParams, "dimensionKey", set.dimensions[j].key);
                        DBParameterCollection dimensionParams = DBParameterCollection.Create();
                        AddStringParameter(dimensionParams, "reportKey", set.key);
                        AddStringParameter(dimensionParams, "dimensionKey", set.dimensions[j].key);
                        dbs.executeNonQuery(cidValueSql, cidValueParams);
                        dbs.executeNonQuery(dimensionSql, dimensionParams);
                    }
                }
                for (int a = 0; a < set.warningvalue.Count; a++)
                {
                    // A warning row is matched by its own key together with the Set key as
                    // reportName, so a code can repeat across reports.
                    warningSql = "update RCHK_Info set content=@content where code=@code and reportName=@reportName";
                    DBParameterCollection warningParams = DBParameterCollection.Create();
                    AddStringParameter(warningParams, "content", set.warningvalue[a].value);
                    AddStringParameter(warningParams, "code", set.warningvalue[a].key);
                    AddStringParameter(warningParams, "reportName", set.key);
                    dbs.executeNonQuery(warningSql, warningParams);
                }
            }
        }

        /// <summary>
        /// Keeps a single search item for each combination of user, isTop value and report. Calling
        /// it again overwrites the earlier item.
        /// </summary>
        public void SaveSearchItem(int type, string range, string selector, string UserID, int isTop, object reportID)
        {
            DBSession dbs = DBSessionFactory.getDBSession();
            string deleteSql = string.Empty;
            string insertSql = string.Empty;
            //先删除相应的历史记录，再插入
            deleteSql = string.Format("Delete from RCHK_SearchItem where UpdatedBy=@userID and IsTop={0} and IdReport = @reportID", isTop);
            // The timestamp is formatted with the current culture and placed inside quotes in the
            // SQL, so the database has to be able to parse that format.
            insertSql = string.Format("Insert into RCHK_SearchItem(Type,Range,Selector,Updated,updatedBy,IsTop,IdReport)Values({0},@range,@selector,'{1}',@userID,{2},@reportID)", type, DateTime.Now, isTop);
            // The report ID is turned into text and bound as a string, whatever type the caller
            // passed in.
            string reportIdText = reportID.ToString();
            DBParameterCollection deleteParams = DBParameterCollection.Create();
            AddStringParameter(deleteParams, "userID", UserID);
            AddStringParameter(deleteParams, "reportID", reportIdText);
            DBParameterCollection insertParams = DBParameterCollection.Create();
            AddStringParameter(insertParams, "range", range);
            AddStringParameter(insertParams, "selector", selector);
            AddStringParameter(insertParams, "userID", UserID);
            AddStringParameter(insertParams, "reportID", reportIdText);
            // The delete has to run before the insert, otherwise the user would end up with an old
            // row and a new row for the same report and isTop.
            dbs.executeNonQuery(deleteSql, deleteParams);
            dbs.executeNonQuery(insertSql, insertParams);
        }

        public void SaveTheme(int theme, string userID, string reportName)
        {
            // A null or empty name falls back to "FundAnalysis".
            if (string.IsNullOrEmpty(reportName)) reportName = FundReportName;

            var report = GetReportByCode(reportName);

            DBSession dbs = DBSessionFactory.getDBSession();
            string deleteSql = string.Empty;
            string insertSql = string.Empty;
            //先删除相应的历史记录，再插入
            deleteSql = string.Format("Delete from RCHK_Theme where UpdatedBy=@userID and IdReport = {0}", (report.ID).ToString());
            // Updated and CreatedTime come from two separate DateTime.Now calls, so their values
            // can differ slightly.
            insertSql = string.Format("Insert into RCHK_Theme(Theme,UpdatedBy,Updated,CreatedTime,IdReport)Values({0},@userID,'{1}','{2}',{3})", theme, DateTime.Now, DateTime.Now, (report.ID).ToString());
            DBParameterCollection deleteParams = DBParameterCollection.Create();
            AddStringParameter(deleteParams, "userID", userID);
            DBParameterCollection insertParams = DBParameterCollection.Create();
            AddStringParameter(insertParams, "userID", userID);

            dbs.executeNonQuery(deleteSql, deleteParams);
            dbs.executeNonQuery(insertSql, insertParams);

        }

        /// <summary>
        /// Always binds the value as DbType.String. Null becomes an empty string, and anything else
        /// goes through ToString, so an int 5 is bound as "5".
        /// </summary>
        private static void AddStringParameter(DBParameterCollection dbParams, string name, object value)
        {
            dbParams.Add(name, DbType.String);
            dbParams[name].Value = value == null ? string.Empty : value.ToString();
        }
    }
}
