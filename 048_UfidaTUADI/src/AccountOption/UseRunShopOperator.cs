/*
 * Applies the run-shop option by registering three SQL updates and clearing the privilege cache,
 * all of which is skipped when dataStatus is Validate. The on/off state comes from the DTO's own
 * Value compared with OptionConst.YES. AllOperator separately fills inherited collections of menu
 * codes, privilege codes and voucher names; nothing in this class calls it.
 */
using Ufida.T.BAP.Base.AccountOption.Interface;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.EAP.BusinessEngine.Menu;
using Ufida.T.EAP.Core;
using Ufida.T.EAP.DataStruct.BaseType;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.DataStruct.Query;
using Ufida.T.EAP.Dto.Biz.Privilege;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.UA.DI.AccountOption
{
    public class UseRunShopOperator : AbstractOperator
    {
        public UseRunShopOperator() : base() { }
        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            base.Operate(accountInfoDTO, dataStatus);

            if (dataStatus != DataStatus.Validate)
            {
                bool isOpen = accountInfoDTO.Value == OptionConst.YES;
                // Example: with the option on, report DI3507 gets IsSystem = OptionConst.NO, and
                // with it off it gets OptionConst.YES; the voucher-design update below follows the
                // same inversion for VoucherInfoID 223, 224 and 225.
                string sql = isOpen ? "update [rt_reportcenter] set [IsSystem] = " + OptionConst.NO + " where [code] ='DI3507'"
                                : "update [rt_reportcenter] set [IsSystem] = " + OptionConst.YES + " where [code]  ='DI3507'";
                this.SetOptionOperatorSql(sql);
                //生产线管理电子打印表单
                string runshopSql = string.Empty;
                runshopSql = isOpen ? " update eap_voucherdesigntree set isSystem=" + OptionConst.NO + " where VoucherInfoID in('224','223','225') "
                                : " update eap_voucherdesigntree set isSystem=" + OptionConst.YES + " where VoucherInfoID in('224','223','225') ";
                this.SetOptionOperatorSql(runshopSql);
                string sqlRunShopTable = string.Empty;
                sqlRunShopTable = @"UPDATE dbo.eap_Enum SET Custom={0} WHERE name='LineGroup'";

                // Custom is written as 1 when open and 0 when closed, independent of the
                // OptionConst values used above.
                this.SetOptionOperatorSql(string.Format(sqlRunShopTable, isOpen?1:0));
                IUser user = TPContext.Current.User;
                // Having no current user skips only the cache clearing; the SQL above is already
                // registered.
                if (user == null) return;
                var service = Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.EAP.Privilege.Interface.IPrivilegeCacheService>();
                service.ClearPrivilegeCache(user.DataSource);
            }
        }

        /// <summary>
        /// Only adds entries to collections inherited from AbstractOperator, covering two menu
        /// codes, two privilege codes and three voucher names.
        /// </summary>
        public void AllOperator()
        {
            //生产线管理相关的安全角色的可见性处理..
            this.MenuCode.Add("DI0505");
            this.MenuCode.Add("DI0515");
            //生产线管理相关的单据查询设置可见性处理..
            this.PrivilegeVisibilityByCode.Add("MB3001");
            this.PrivilegeVisibilityByCode.Add("MB4001");

            this.VoucherNamesInVoucherDesignPage.Add("RunShopLineCard");
            this.VoucherNamesInVoucherDesignPage.Add("RunShopLineNodeCard");
            this.VoucherNamesInVoucherDesignPage.Add("RunShopLinePlanning");
        }

    }
}
