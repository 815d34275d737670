/*
 * Plugs logistics into period carry-forward. Validate clears the deliver tool tables in the
 * account's database and always allows the carry-forward. CarryForward and SetCarryForwardState
 * delegate to LMDeliveryCarryForwardBP, and RegulateAfterCarryForward then remaps delivery source
 * voucher types and resets draft flags. Each method creates its own BP instance, so no state is
 * shared between calls.
 */
using System;

using Ufida.T.BAP.Base.CarryForward;
using Ufida.T.BAP.Base.CarryForward.Interface;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.EAP.Dal;

namespace Ufida.T.UA.LM.CarryForward
{
    public class LMForwardProcessor : IBizCarryForward, IRegulateAfterCarryForward
    {
        /// <summary>
        /// 结转
        /// </summary>
        /// <param name="srcAccoutDBInfo"></param>
        /// <param name="carryingPeriodDTO"></param>
        /// <param name="targerAccountDBInfo"></param>
        /// <param name="comingPeriodDTO"></param>
        /// <param name="state"></param>
        public void CarryForward(DBInfo srcAccoutDBInfo, PeriodDTO carryingPeriodDTO, DBInfo targerAccountDBInfo, PeriodDTO comingPeriodDTO, out string state)
        {
            // The out state is a fixed marker; the actual work is done by the BP's CarryForward.
            state = "LMForwarding";
            LMDeliveryCarryForwardBP lmDeliveryFW = new LMDeliveryCarryForwardBP();
            lmDeliveryFW.CarryForward();
        }


        /// <summary>
        /// 校验当前帐套是否能结转
        /// </summary>
        /// <param name="accoutDBInfo"></param>
        /// <param name="periodDTO"></param>
        /// <returns></returns>
        public bool Validate(DBInfo accoutDBInfo, PeriodDTO periodDTO)
        {
            IModuleService moduleSrv = ServiceFactory.getService<IModuleService>();
            //物流安排工具的数据清掉
            DelDeliverTool(accoutDBInfo);
            return true;
        }

        private void DelDeliverTool( DBInfo accoutDBInfo)
        {
            string strSql = string.Empty;
            // The detail table is emptied before its header table, and both statements run in one
            // user-controlled transaction on the given account's data source.
            strSql = @"DELETE dbo.LM_DeliverTool_b;DELETE dbo.LM_DeliverTool";
                      DBSession session = null;
            session = DBSessionFactory.getUserCtrlTranSession(accoutDBInfo.DataSource);
            try
            {
                session.execute(strSql);

                session.commit();
            }
            catch (Exception)
            {
                // A failed delete is rolled back and not rethrown, so Validate still returns true.
                // The session is closed in every case.
                session.rollback();
            }
            finally
            {
                session.close();
            }

        }

        /// <summary>
        /// 设置当前帐套结转状态
        /// </summary>
        /// <param name="accoutDBInfo">当前帐套</param>
        /// <param name="periodDTO">当前期间</param>
        public void SetCarryForwardState(DBInfo accoutDBInfo, PeriodDTO periodDTO)
        {
            LMDeliveryCarryForwardBP lmDeliveryFW = new LMDeliveryCarryForwardBP();
            lmDeliveryFW.SetState();
        }

        /// <summary>
        /// 在结转以后的调整方法
        /// </summary>
        /// <param name="srcAccoutDBInfo"></param>
        /// <param name="carryingPeriodDTO"></param>
        /// <param name="targerAccountDBInfo"></param>
        /// <param name="comingPeriodDTO"></param>
        public void RegulateAfterCarryForward(DBInfo srcAccoutDBInfo, PeriodDTO carryingPeriodDTO, DBInfo targerAccountDBInfo, PeriodDTO comingPeriodDTO)
        {
            LMDeliveryCarryForwardBP bp = new LMDeliveryCarryForwardBP();
            bp.SetLMDeliverySourceVoucherType();
            // Source voucher types are remapped before the draft flags are reset.
            bp.ResetDraftState();
        }
    }
}
