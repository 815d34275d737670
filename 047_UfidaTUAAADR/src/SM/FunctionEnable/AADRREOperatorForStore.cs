using System;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.EAP.Dal;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.AccountOption.Interface;

namespace Ufida.T.UA.AA.DR.SM.FunctionEnable
{
    /// <summary>
    /// 门店 操作函数
    /// </summary>
    public class AADRREOperatorForStore :AADRREBaseOperator
    {
        /// <summary>
        /// 《多渠道-同步门店档案》的构造函数中，将界面档案的显示定义为系统内置档案。
        /// </summary>
        /// <param name="o"></param>
        public AADRREOperatorForStore(AbstractOperator o)
        {
            // On the dalrevik product line the store menu, privilege and voucher are not
            // registered. GetAccountInfo must return an entry with a non-null Value here.
            if (ServiceFactory.getService<IAccountOptionService>().GetAccountInfo("SYS", "ProductLine").Value.Equals("dalrevik", StringComparison.InvariantCultureIgnoreCase))
                return;
            o.MenuCode.Add("AA1065");
            o.PrivilegeVisibilityByCode.Add("AA1065");
            o.VoucherNamesInVoucherDesignPage.Add("Store");
        }

        /// <summary>
        /// 特任行的操作。
        /// </summary>
        /// <param name="accountInfoDTO"></param>
        /// <param name="dataStatus"></param>
        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            logMember.Warn("AADRREOperatorForStore后置开始");
            // Read-only passes skip the SQL but still call base.Operate.
            if(dataStatus != DataStatus.UI_ReadOnly)
            {
                //门店 启用特任机后，门店是否系统内置改为否（1）。
                //不启用特任机后，门店是否系统内置改为是（0）。
                if (accountInfoDTO.Value == "0" || accountInfoDTO.Value == "1")
                {
                    string sql = "update eap_Enum set Custom=" + accountInfoDTO.Value + " where Name='dr_shift'";
                    // Value "1" sets IsSystem 0, which shows the Store template; "0" sets IsSystem
                    // 1.
                    sql += "\r\n update EAP_Template set [IsSystem]= " + (accountInfoDTO.Value == "1" ? 0 : 1) + //是否系统单据(1 是)(0 否，即显示)
                    " where groupname = 'BaseRecord' AND voucherInfoname ='Store' ";
                    ExecuteNonQuery(sql);
                }
            }
            base.Operate(accountInfoDTO, dataStatus);
        }
        private bool ExecuteNonQuery(string cmdText)
        {
            return DBSessionFactory.getDBSession().executeNonQuery(cmdText) >= 0;
        }

        static readonly ILog logMember = LogManager.GetLogger("执行会员后置");
    }

    
}
