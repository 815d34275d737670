/*
 * Post-setting operator for the retail function. Its constructor runs Init, and Operate sets the
 * shared voucher visibility, runs the base step, then copies both retail flags onto each companion
 * and runs it. Unlike the new retail operator, it leaves ID 304 as SetVisibleListForRetailBase set
 * it.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.Base.SM.Interface;

namespace Ufida.T.UA.AA.DR.SM.FunctionEnable
{
    /// <summary>
    /// 对帐套的业务应用后置操作。具体业务应用 是零售或旧零售。
    /// </summary>
    public class AADRREOperator : AADRREBaseOperator
    {
        public AADRREOperator()
        {
            this.Init();

        }


        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            this.SetVisibleListForRetailBase();
            base.Operate(accountInfoDTO, dataStatus);
            foreach (var item in this.list)
            {

                AADRREBaseOperator op = item as AADRREBaseOperator;
                op.isNewReEnable = this.isNewReEnable;
                op.isReEnable = this.isReEnable;
                op.Operate(accountInfoDTO, dataStatus);


            }



        }
    }//end class
}//end namespace
