/*
 * Applies the side effects of switching the member option on or off. The constructor registers a
 * menu code, a privilege code and a voucher name on the operator it receives. Operate rewrites
 * configuration tables and then hands over to base.Operate. Value "1" counts as enabled, and any
 * other value, null included, as disabled. The voucher-coding, template and enum updates skip
 * UI_ReadOnly, while the search and POS presets run for every status.
 */
using System;
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.EAP.Dal;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.SystemObject;

using Ufida.T.EAP.Logging;
using Ufida.T.EAP.Interface;
using System.Text;

namespace Ufida.T.UA.AA.DR.SM.FunctionEnable
{
    /// <summary>
    /// 会员 操作函数
    /// </summary>
    public class AADRMEOperatorForMember : AbstractOperator
    {
        /// <summary>
        /// 
        /// </summary>
        /// <param name="o"></param>
        public AADRMEOperatorForMember(AbstractOperator o)
        {
            // The codes go into o's lists, not into this instance.
            log.Warn("AADRMEOperatorForMember构造开始");
            o.MenuCode.Add("ME05");
            o.PrivilegeVisibilityByCode.Add("AA1060");
            o.VoucherNamesInVoucherDesignPage.Add("Member");
            log.Warn("AADRMEOperatorForMember构造结束");
        }


        /// <summary>
        /// 
        /// </summary>
        /// <param name="accountInfoDTO"></param>
        /// <param name="dataStatus"></param>
        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            log.Warn("AADRMEOperatorForMember后置开始");
            #region 初始化为否
            // Only a normal insert, update or delete resets ShowStarPrivateInfoOfPrint for system
            // ME to '0'.
            if (dataStatus == DataStatus.InsertOrUpdateOrDeleteNormal)
            {
                string initStr = @"UPDATE dbo.EAP_AccInformation SET Value='0' WHERE SysID = 'ME' AND Name = 'ShowStarPrivateInfoOfPrint';";
                ExecuteNonQuery(initStr);
            }
            #endregion
            if (dataStatus != DataStatus.UI_ReadOnly)
            {
                // Enabling makes AA1060 voucher coding visible and sets the Member template's
                // IsSystem to 0 so it is shown; any other value reverses both.
                // IntegralAdjustReason's Custom gets the raw value with its quotes doubled.
                IVoucherTypeService iVoucherTypeService = ServiceFactory.getService<IVoucherTypeService>();
                if (accountInfoDTO.Value=="1")
                {
                    iVoucherTypeService.SetVoucherCodingVisibleByCode("AA1060", true);
                }else
                {
                    iVoucherTypeService.SetVoucherCodingVisibleByCode("AA1060", false);
                }

                string sql = " update EAP_Template set [IsSystem]= " + (accountInfoDTO.Value == "1" ? 0 : 1) + //是否系统单据(1 是)(0 否，即显示)
                " where groupname = 'BaseRecord' AND voucherInfoname = 'Member' ";
                sql += " update eap_enum set Custom='" + (accountInfoDTO.Value ?? string.Empty).Replace("'", "''") + "' where name='IntegralAdjustReason'";

                ExecuteNonQuery(sql);
            }

            #region 预置搜索方案
            if (accountInfoDTO.Value == "1")
            {
                // With fields priuserdef1 and priuserdef2 the list is
                // 'Member.priuserdef1','Member.priuserdef2'. Search items match that form, while
                // plan items and report columns use 'Member_priuserdef1', which is made by
                // replacing every dot.
                string userDefineFieldsList = GetUserDefineFields(".");
                string strsql = string.Empty;
                // Skipped when there are no fields, since an empty IN () list is not valid SQL;
                // the POS updates below still run.
                if (!string.IsNullOrEmpty(userDefineFieldsList))
                {
                    strsql += @"
declare @searchid int 
select @searchid=id from EAP_SearchInfo_Ext where Name='RE_RetailCheckoutMethodSumRpt'

update EAP_SearchItem_Ext set IsSystem=0 where SearchId=@searchid and FieldName in (" + userDefineFieldsList + @")

update EAP_SearchPlanItemGroupInfo_Ext set IsSystem = 0 where PlanId in (select id from EAP_SearchPlanInfo_Ext where SearchId=@searchid) and FieldName in (" + userDefineFieldsList.Replace(".", "_") + @")

declare @tempid int
declare @solutionid int
select @tempid = id from eap_reporttemplate where name = 'RE_RetailCheckoutMethodSumRpt'
update eap_reporttablecol set canDisplay = 1 where ideap_reportsolution in (select id from eap_reportsolution where ideap_reporttemplate=@tempid) and fieldName in (" + userDefineFieldsList.Replace(".", "_") + "" +
@");
";
                }
                // Shows card code and member name in both the retail and original-return POS
                // search designs, and member price and discount rate in the retail one.
                strsql += @" update dbo.RE_POSSearchDesign_Retail set Display=1,ShowInPos=1,ShowInNewPOS=1 where name='membercardcode';
	                                update dbo.RE_POSSearchDesign_Retail set Display=1,ShowInPos=1,ShowInNewPOS=1 where name='membername';
                                    update dbo.RE_POSSearchDesign_OrigReturn set Display=1,ShowInPos=1,ShowInNewPOS=1 where name='membercardcode';
	                                update dbo.RE_POSSearchDesign_OrigReturn set Display=1,ShowInPos=1,ShowInNewPOS=1 where name='membername';
	                                update dbo.RE_POSSearchDesign_Retail set Display=1,ShowInPos=1,ShowInNewPOS=1 where name='re_retail_b_memberprice';
	                                update dbo.RE_POSSearchDesign_Retail set Display=1,ShowInPos=1,ShowInNewPOS=1 where name='re_retail_b_memberdiscountrate';";
                ExecuteNonQuery(strsql);
            }
            else
            {
                // Disabling hides the fields by the priuserdef name pattern rather than by the
                // current field list.
                string strsql = @"
declare @searchid int 
select @searchid=id from EAP_SearchInfo_Ext where Name='RE_RetailCheckoutMethodSumRpt'

update EAP_SearchItem_Ext set IsSystem=1 where SearchId=@searchid and FieldName like 'Member.priuserdef%'

update EAP_SearchPlanItemGroupInfo_Ext set IsSystem=1 where PlanId in (select id from EAP_SearchPlanInfo_Ext where SearchId=@searchid) and FieldName like 'Member_priuserdef%'

declare @tempid int
declare @solutionid int 
select @tempid=id from eap_reporttemplate where name='RE_RetailCheckoutMethodSumRpt'
update eap_reporttablecol set canDisplay=0 where ideap_reportsolution in (select id from eap_reportsolution where ideap_reporttemplate=@tempid) and fieldName like 'Member_priuserdef%';
";

                strsql += @" update dbo.RE_POSSearchDesign_Retail set Display=0,ShowInPos=0,ShowInNewPOS=0 where name='membercardcode';
	                      update dbo.RE_POSSearchDesign_Retail set Display=0,ShowInPos=0,ShowInNewPOS=0 where name='membername';
                          update dbo.RE_POSSearchDesign_OrigReturn set Display=0,ShowInPos=0,ShowInNewPOS=0 where name='membercardcode';
	                      update dbo.RE_POSSearchDesign_OrigReturn set Display=0,ShowInPos=0,ShowInNewPOS=0 where name='membername';
	                      update dbo.RE_POSSearchDesign_Retail set Display=0,ShowInPos=0,ShowInNewPOS=0 where name='re_retail_b_memberprice';
	                      update dbo.RE_POSSearchDesign_Retail set Display=0,ShowInPos=0,ShowInNewPOS=0 where name='re_retail_b_memberdiscountrate';";
                ExecuteNonQuery(strsql);
            }
            #endregion

            base.Operate(accountInfoDTO, dataStatus);
            log.Warn("AADRMEOperatorForMember后置结束");


        }
        private bool ExecuteNonQuery(string cmdText)
        {
            // Each call takes its own session and reports true when the affected-row count is zero
            // or more.
            return DBSessionFactory.getDBSession().executeNonQuery(cmdText) >= 0;
        }

        #region 私有方法

        /// <summary>
        /// Builds the quoted list from the main MemberDTO fields. Quotes are doubled, and a null
        /// name becomes ''. The trailing comma is trimmed, and no fields give string.Empty.
        /// </summary>
        private string GetUserDefineFields(string split)
        {
            INewUserDefineFieldsService uservice = ServiceFactory.getService<INewUserDefineFieldsService>();
            IList<string> listfields = uservice.GetUserDefineFieldsList("Member", "MemberDTO", UserDefineFieldsEnum.Main);
            StringBuilder sb = new StringBuilder();
            foreach (string field in listfields)
            {
                sb.Append("'");
                sb.Append("Member");
                sb.Append(split);
                sb.Append((field ?? string.Empty).Replace("'", "''"));
                sb.Append("'");
                sb.Append(",");
            }
            if (sb.Length > 0)
            {
                return sb.ToString().TrimEnd(',');//去掉最后一个逗号
            }
            else
            {
                return string.Empty;
            }
        }

        #endregion

        static readonly ILog log = LogManager.GetLogger("执行会员后置");
    }
}
