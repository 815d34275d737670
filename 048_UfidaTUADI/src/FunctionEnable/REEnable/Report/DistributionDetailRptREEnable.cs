/*
 * When the account option changes outside inner data status, this shows or hides the
 * DI_DistributionDetailRpt report's store columns, store find conditions and store grouping, along
 * with the store's enabled user-defined fields. It also flips the IsSystem flag of the report's
 * Store.code carried item with a direct SQL update. A value of "1" builds the field lists from the
 * comma-separated active names returned by IStore and shows them. Any other value takes the
 * enabled fields from INewUserDefineFieldsService and hides them. Each branch opens its own
 * database session and closes it after its single update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    public class DistributionDetailRptREEnable : AbstractREFunctionEnableForReport
    {

        /// <summary>
        /// Does nothing at all when dataStatus is Inner, so neither the metadata nor the
        /// carried-item row changes in that case.
        /// </summary>
        public override void Operate(AccInformationDTO accountInfoDto, DataStatus dataStatus)
        {
            if (dataStatus != DataStatus.Inner)
            {
                if (accountInfoDto.Value == "1")
                {
                    //根据用户自定义档案启用情况设置可见性
                    StringBuilder reportColumnVisibility = new StringBuilder("DI_DistributionDetailRpt:Store_code;Store_name;");
                    StringBuilder findConditionVisibility = new StringBuilder("DI_DistributionDetailRpt:Store.code;Store.name;");
                    string userDefineActiveState = string.Empty;
                    userDefineActiveState = ServiceFactory.getService<IStore>().GetUserDefineActiveState();
                    // A null or empty state leaves only code and name in the lists. Otherwise each
                    // comma-separated name gets both prefixes, so "a,b" yields
                    // "...Store_name;Store_a;Store_b;" for columns and
                    // "...Store.name;Store.a;Store.b;" for find conditions.
                    if (!string.IsNullOrEmpty(userDefineActiveState))
                    {
                        foreach (string userDefineFieldName in userDefineActiveState.Split(','))
                        {
                            reportColumnVisibility.Append("Store_" + userDefineFieldName + ";");
                            findConditionVisibility.Append("Store." + userDefineFieldName + ";");
                        }
                    }
                    // Each spec is the report name, a colon and semicolon-separated fields; true
                    // shows them, and the else branch passes false with the same report keys.
                    MetaDataProcessor.SetReportPropertyVisibility(new List<string>() { reportColumnVisibility.ToString() }, true);
                    MetaDataProcessor.SetFindConditionVisibilityByFieldName(new List<string>() { findConditionVisibility.ToString() }, true);
                    MetaDataProcessor.SetReportGroupVisibility(new List<string>() { "DI_DistributionDetailRpt:Store_id" }, true);
                    string strSql = "UPDATE [eap_reportcarrieditem] SET IsSystem = 0 WHERE [ReportName] in ('DI_DistributionDetailRpt') and [ColumnName] in ('Store.code')";

                    DBSession db = DBSessionFactory.getDBSession();
                    try
                    {
                        db.executeNonQuery(strSql);
                    }
                    finally
                    {
                        // The session is closed whether or not the statement succeeds.
                        db.close();
                    }
                }
                else
                {
                    //根据用户自定义档案启用情况设置可见性
                    string userDefineActiveState = ServiceFactory.getService<INewUserDefineFieldsService>().GetUserDefineFields("Store", "StoreDTO", "Store", ".", UserDefineFieldsEnum.ENABLED);
                    // Commas become semicolons in both lists, and dots become underscores only for
                    // report columns, so a result of "Store.a,Store.b" gives columns
                    // "Store_a;Store_b" and find conditions "Store.a;Store.b".
                    MetaDataProcessor.SetReportPropertyVisibility(new List<string>() { "DI_DistributionDetailRpt:Store_code;Store_name;" + userDefineActiveState.Replace(",", ";").Replace(".", "_") }, false);
                    MetaDataProcessor.SetFindConditionVisibilityByFieldName(new List<string>() { "DI_DistributionDetailRpt:Store.code;Store.name;" + userDefineActiveState.Replace(",", ";") }, false);
                    MetaDataProcessor.SetReportGroupVisibility(new List<string>() { "DI_DistributionDetailRpt:Store_id" }, false);
                    // Sets IsSystem back to 1 on the same Store.code row that the showing branch
                    // sets to 0.
                    string strSql = "UPDATE [eap_reportcarrieditem] SET IsSystem = 1 WHERE [ReportName] in ('DI_DistributionDetailRpt') and [ColumnName] in ('Store.code')";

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
