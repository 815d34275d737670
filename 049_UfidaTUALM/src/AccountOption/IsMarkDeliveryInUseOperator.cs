/*
 * Posts the IsMarkDeliveryInUse key through LMProcessPostOption only when the option is being
 * switched off (NoUse). For every other status, Execute still runs, with an empty list.
 */
using System.Collections.Generic;

using Ufida.T.BAP.Base.AccountOption.Interface;
using Ufida.T.BAP.Base.AccountOption.Main;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.UA.LM.AccountOptionInner;

namespace Ufida.T.UA.LM.AccountOption
{
    public class IsMarkDeliveryInUseOperator : AbstractOperator
    {
        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            LMProcessPostOption option = new LMProcessPostOption();

            List<string> list = new List<string>();

            //关闭物流标记发运
            if (dataStatus == DataStatus.NoUse)
            {
                list.Add("IsMarkDeliveryInUse");
            }
            option.Execute(list);
        }
    }
}
