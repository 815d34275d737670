/*
 * Posts the LM module option through LMProcessPostOption for every data status. When the function
 * is switched off (NoUse), the LMUnInstall key is posted after LM in the same list.
 */
using System.Collections.Generic;

using Ufida.T.BAP.Base.AccountOption.Interface;
using Ufida.T.BAP.Base.AccountOption.Main;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.TM;
using Ufida.T.EAP.Utils;
using Ufida.T.LM.Interface;
using Ufida.T.SCM.Base;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.UA.LM.AccountOptionInner;

namespace Ufida.T.UA.LM.FunctionEnable
{
    public class LMOperator : AbstractOperator
    {
        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            LMProcessPostOption processOption = new LMProcessPostOption();
            List<string> list = new List<string>();
            list.Add("LM");
            if (dataStatus == DataStatus.NoUse)
            {
                list.Add("LMUnInstall");
            }
            processOption.Execute(list);
        }
    }
}
