/*
 * Posts logistics account-option changes for the sales workflow setting by building a list of
 * option keys and handing it to LMProcessPostOption.Execute. Which keys go in depends on the data
 * status. For NoSet the list stays empty, but Execute is still called.
 */
using System.Collections.Generic;
using Ufida.T.BAP.Base.AccountOption.Main;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.BdData;
using Ufida.T.EAP.Dal;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.UA.LM.AccountOptionInner;

namespace Ufida.T.UA.LM.AccountOption
{
    public class ConcreteSAWorkflowControl : AbstractOperator
    {
        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            LMProcessPostOption option = new LMProcessPostOption();

            List<string> list = new List<string>();
            // Only an unchanged option also re-posts the three edition and version-upgrade keys,
            // ahead of SAWorkflow.
            if (dataStatus == DataStatus.NoChange)
            {
                list.Add("isSTDVersion");
                list.Add("isPROVersion");
                list.Add("VersonUpdate");
            }
            if (dataStatus != DataStatus.NoSet)//初始化不需要处理
                list.Add("SAWorkflow");
            option.Execute(list);
        }   
    }
}
