/*
 * Handles a change to the LMDeliverFromSaleOrder account option by handing that single option name
 * to LMProcessPostOption, which runs the logistics processors against the database.
 */
using System.Collections.Generic;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.SM.FunctionEnableSetting.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.UA.LM.AccountOptionInner;

namespace Ufida.T.UA.LM.AccountOption
{
    ///<summary>
    ///物流托运从销售订单开关
    ///</summary>
    public class LMDeliverFromSaleOrderOperator : AbstractOperator
    {
        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            LMProcessPostOption processPostOption = new LMProcessPostOption();
            List<string> changeParamList = new List<string>();
            // The list carries only this name, so the processors see this option alone as changed.
            changeParamList.Add("LMDeliverFromSaleOrder");
            processPostOption.Execute(changeParamList);
        }
    }
}
