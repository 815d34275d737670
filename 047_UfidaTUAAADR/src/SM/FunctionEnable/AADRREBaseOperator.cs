/*
 * Shared base for the retail post-setting operators. Init, called by the subclass constructors,
 * gathers companion operators and reads whether the Retail and NewRetail options are on.
 * SetVisibleListForRetailBase then uses those flags and the member option to mark work-plan entry
 * AA1065 as system or not, and to show or hide three voucher table entries. The flags are public
 * fields so that a parent operator can copy its own values onto its companions before running
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.EAP.Dal;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Portal.Interface;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.SM.FunctionEnableSetting.Interface;

namespace Ufida.T.UA.AA.DR.SM.FunctionEnable
{
    /// <summary>
    /// 对帐套的业务应用后置操作。具体业务应用 是零售或旧零售。
    /// </summary>
    public class AADRREBaseOperator : AbstractOperator
    {
        /// <summary>
        /// Companion operators found by UaUtil.SMUtil; stays null until Init runs.
        /// </summary>
        public IList<object> list;
        /// <summary>
        /// True when an EAP_AccInformation row named Retail has Value 1; set by Init or copied in
        /// from a parent operator.
        /// </summary>
        public bool isReEnable;
        /// <summary>
        /// Same rule as isReEnable, but for the row named NewRetail.
        /// </summary>
        public bool isNewReEnable;
       



        /// <summary>
        /// Does nothing, so list and both flags keep their default values until Init is called.
        /// </summary>
        public AADRREBaseOperator()
        {

        }
        public virtual void Init()
        {
            //非MafTaskOpreator原因 保证启动时不会引用菜单和帐套表
            list = UaUtil.SMUtil(this.GetType().FullName, this);
            //判断是否启用了新零售或旧零售
            DBSession db = DBSessionFactory.getDBSession();
            // Any returned row sets the flag; a null table or zero rows clears it.
            DataTable data = db.findDataTable(@" select 1 from EAP_AccInformation where name = 'Retail' and Value = 1");
            if (data != null && data.Rows.Count > 0)
            {
                isReEnable = true;
            }
            else
            {
                isReEnable = false;
            }

            data = db.findDataTable(@" select 1 from EAP_AccInformation where name = 'NewRetail' and Value = 1");
            if (data != null && data.Rows.Count > 0)
            {
                isNewReEnable = true;
            }
            else
            {
                isNewReEnable = false;
            }

        }
        public virtual void SetVisibleListForRetailBase()
        {
            AccInformationDTO netShopAcc = ServiceFactory.getService<IFunctionEnable>().GetAccountInfo("SM", "NetShop");
            string isEnablePeriod = "0";
            if (netShopAcc != null)
            {
                // isEnablePeriod becomes "1" when a NetShop record exists and the text of its
                // idEnablePeriod is not empty.
                if (netShopAcc.idEnablePeriod.ToString() != string.Empty || netShopAcc.idEnablePeriod.ToString().Length > 0)
                {
                    isEnablePeriod = "1";
                }
            }
            // Returns early, changing nothing, only when both retail flags are off and NetShop has
            // an enable period; for example Retail 0, NewRetail 0 with NetShop enabled skips the
            // rest.
            if (!isReEnable && !isNewReEnable && isEnablePeriod == "1")
            {
                return;
            }
            IWorkPlanForm workPlanService = ServiceFactory.getService<IWorkPlanForm>();


            object object1 = ServiceFactory.getService();

            //判断是否启用了新零售或旧零售
            if (isReEnable || isNewReEnable)
            {
                // AA1065 is marked not a system entry when either retail option is on, and a
                // system entry otherwise.
                workPlanService.SetIsSystem("AA1065", false);
            }
            else
            {
                workPlanService.SetIsSystem("AA1065", true);
            }

            //启用会员 + 启用了旧零售或新零售 + 启用会员帐套
            var accArgs = ServiceFactory.getService<T.SM.AccountOption.Interface.IAccountOptionService>().GetAccountInfo("SM", "Member");
            // The three IDs are shown only when a retail flag is on and the Member option Value is
            // "1"; otherwise they are hidden.
            bool isEnabled = (isReEnable || isNewReEnable) && accArgs.Value == "1";

            DBSession session = DBSessionFactory.getDBSession();
            if (isEnabled)
            {
                string sql = @"update eap_VoucherTable set Visible=1 where ID in (
                                '" + "304" + @"',
                                '" + "305" + @"',
                                '245')";
                try
                {
                    session.executeNonQuery(sql);
                }
                catch (Exception e)
                {
                    // A failed update comes out as a plain Exception that carries only the
                    // original message.
                    throw new Exception(e.Message);

                }
            }
            else
            {
                string sql = @"update eap_VoucherTable set Visible=0 where ID in (
                                '" + "304" + @"',
                                '" + "305" + @"',
                                '245')";
                try
                {
                    session.executeNonQuery(sql);
                }
                catch (Exception e)
                {
                    throw new Exception(e.Message);
                }

            }

        }
    }
}
