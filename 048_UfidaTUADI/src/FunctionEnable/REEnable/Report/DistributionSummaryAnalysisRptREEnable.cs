/*
 * Outside inner data status, this toggles the DI_DistributionSummaryAnalysisRpt report's store
 * columns, find conditions and Store_ID grouping, including the store abbreviation column and the
 * store's enabled user-defined fields. It also sets the IsSystem flag on the report's Store.code
 * carried item through direct SQL. Value "1" shows the fields using names from IStore. Any other
 * value hides them using names from INewUserDefineFieldsService.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.Dal;
using Ufida.T.AA.DR.Interface;

namespace Ufida.T.UA.DI.FunctionEnable.REEnable.Report
{
    public class DistributionSummaryAnalysisRptREEnable : AbstractREFunctionEnableForReport
    {
        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            // Inner data status skips both the metadata changes and the SQL update.
            if (dataStatus != DataStatus.Inner)
            {
                if (accountInfoDTO.Value == "1")
                {
                    //根据用户自定义档案启用情况设置可见性
                    StringBuilder reportColumnVisibility = new StringBuilder("DI_DistributionSummaryAnalysisRpt:Store_code;Store_name;StoreDTO_Abbreviation;");
                    StringBuilder findConditionVisibility = new StringBuilder("DI_DistributionSummaryAnalysisRpt:Store.code;Store.name;");
                    string userDefineActiveState = string.Empty;
                    userDefineActiveState = ServiceFactory.getService<IStore>().GetUserDefineActiveState();
                    // Report columns here take the StoreDTO_ prefix while find conditions keep
                    // Store., so a name "a" adds "StoreDTO_a;" and "Store.a;". An empty or null
                    // state adds nothing beyond the fixed fields.
                    if (!string.IsNullOrEmpty(userDefineActiveState))
                    {
                        foreach (string userDefineFieldName in userDefineActiveState.Split(','))
                        {
                            reportColumnVisibility.Append("StoreDTO_" + userDefineFieldName + ";");
                            findConditionVisibility.Append("Store." + userDefineFieldName + ";");
                        }
                    }

                    MetaDataProcessor.SetReportPropertyVisibility(new List<string>() { reportColumnVisibility.ToString() }, true);
                    MetaDataProcessor.SetFindConditionVisibilityByFieldName(new List<string>() { findConditionVisibility.ToString() }, true);
                    // The hiding branch passes this same Store_ID group key with false.
                    MetaDataProcessor.SetReportGroupVisibility(new List<string>() { "DI_DistributionSummaryAnalysisRpt:Store_ID" }, true);
                    string strSql = "UPDATE [eap_reportcarrieditem] SET IsSystem = 0 WHERE [ReportName] in ('DI_DistributionSummaryAnalysisRpt') and [ColumnName] in ('Store.code')";

                    DBSession db = DBSessionFactory.getDBSession();
                    try
                    {
                        db.executeNonQuery(strSql);
                    }
                    finally
                    {
                        // The session is released even if executeNonQuery throws.
                        db.close();
                    }
                }
                else
                {
                    //根据用户自定义档案停止情况设置可见性
                    string userDefineActiveState = ServiceFactory.getService<INewUserDefineFieldsService>().GetUserDefineFields("Store", "StoreDTO", "Store", ".", UserDefineFieldsEnum.ENABLED);
                    // Column names here are the service result with commas turned into semicolons
                    // and dots into underscores, so "Store.a,Store.b" becomes "Store_a;Store_b".
                    MetaDataProcessor.SetReportPropertyVisibility(new List<string>() { "DI_DistributionSummaryAnalysisRpt:Store_code;Store_name;StoreDTO_Abbreviation;" + userDefineActiveState.Replace(",", ";").Replace(".", "_") }, false);
                    MetaDataProcessor.SetFindConditionVisibilityByFieldName(new List<string>() { "DI_DistributionSummaryAnalysisRpt:Store.code;Store.name;" + userDefineActiveState.Replace(",", ";") }, false);
                    MetaDataProcessor.SetReportGroupVisibility(new List<string>() { "DI_DistributionSummaryAnalysisRpt:Store_ID" }, false);
                    // Restores IsSystem = 1 on the Store.code row, reversing the showing branch.
                    string strSql = "UPDATE [eap_reportcarrieditem] SET IsSystem = 1 WHERE [ReportName] in ('DI_DistributionSummaryAnalysisRpt') and [ColumnName] in ('Store.code')";

                    DBSession db = DBSessionFactory.getDBSession();
                    try
                    {
                        db.executeNonQuery(strSql);
                    }
                    finally
                    {
                        db.close();
                    }
                }
            }
        }
    }
}
