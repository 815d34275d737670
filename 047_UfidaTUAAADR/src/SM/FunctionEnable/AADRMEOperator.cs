/*
 * Runs after the member function setting of an account changes and sets the visibility of three
 * voucher table entries to match. The constructor gathers companion operators whose names are this
 * class name plus For and a suffix. Operate runs the base step first, then works out visibility
 * from the member option value and the two retail options. Last, it passes the same arguments to
 * each companion in turn.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Logging;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.EAP.Aop;
using System;
using System.Collections.Generic;
using Ufida.T.SM.AccountOption.Interface;
namespace Ufida.T.UA.AA.DR.SM.FunctionEnable
{
    public class AADRMEOperator : AbstractOperator
    {
        /// <summary>
        /// Filled once in the constructor by UaUtil.SMUtil with every companion found; Operate
        /// casts each element to AbstractOperator.
        /// </summary>
        public IList<object> list;

        /// <summary>
        /// Passes this instance as the constructor argument, so a companion such as
        /// AADRMEOperatorForMemberType, which takes an AbstractOperator, receives this operator.
        /// </summary>
        public AADRMEOperator()
        {
            //非MafTaskOpreator原因 保证启动时不会引用菜单和帐套表

            list = UaUtil.SMUtil(this.GetType().FullName, this);
        }
        private static readonly ILog log = LogManager.GetLogger("执行会员后置");
        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            log.Warn("AADRMEOperator后置开始");
            base.Operate(accountInfoDTO, dataStatus);
            IAccountOptionService service = ServiceFactory.getService<IAccountOptionService>();
            // Both retail option records, Retail and NewRetail, are read again on each call.
            AccInformationDTO accArgs1 = service.GetAccountInfo("SM", "Retail");
            AccInformationDTO accArgs2 = service.GetAccountInfo("SM", "NewRetail");

            // The entries are visible only when this option's Value is "1" and at least one retail
            // option is "1"; for example member 1, Retail 0 and NewRetail 1 gives true.
            bool isEnabled = accountInfoDTO.Value=="1" && (accArgs1.Value == "1" || accArgs2.Value=="1");

            DBSession session = DBSessionFactory.getDBSession();
            if (isEnabled)
            {
                // Both branches update the same three IDs, one to show them and one to hide them;
                // an error is logged and rethrown with throw, which keeps its stack trace.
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
                    log.Error("AADRMEOperator后置报错:" + e.Message);
                    throw;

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
                    log.Error("AADRMEOperator后置报错:" + e.Message);
                    throw;
                }

            }

            // Runs after the show/hide step, so when NewRetail is on ID 304 ends hidden even if it
            // was just shown, while the other two IDs keep the state set above.
            if (accArgs2.Value == "1")
            {
                string sql = @"update eap_VoucherTable set Visible=0 where ID in (
                                '" + "304" + @"')";
                try
                {
                    session.executeNonQuery(sql);
                }
                catch (Exception e)
                {
                    log.Error("AADRMEOperator后置报错:" + e.Message);
                    throw;


                }
            }
            // Companions run only after all visibility updates, each with the same account info
            // and status.
            foreach (var item in list)
            {

                AbstractOperator op = item as AbstractOperator;
                log.Warn("AADRMEOperator后置:" + op.GetType());
                op.Operate(accountInfoDTO, dataStatus);

            }

        }

    }//end class
}//end namespace
