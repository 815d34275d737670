/*
 * Handles a change to the LMDeliverFromSaleDeliver account option by passing that one option name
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
    ///物流托运从销售发货开关
    ///</summary>
    public class LMDeliverFromSaleDeliverOperator : AbstractOperator
    {
        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            LMProcessPostOption processPostOption = new LMProcessPostOption();
            List<string> changeParamList = new List<string>();
            // The changed-option list holds only this name, so the processors are told that just
            // this option changed.
            changeParamList.Add("LMDeliverFromSaleDeliver");
            processPostOption.Execute(changeParamList);
        }
    }
}
