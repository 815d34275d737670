/*
 * Applies logistics location settings through the common setting service when an account option
 * changes; an unchanged option is ignored. The LMAutoLocation option passes true only for the
 * value "1", and any other value, including null, gives false. Every other option name triggers a
 * driver settings sync.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.LM.Interface;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.UA.LM
{
    public class LMAutoLocationOperator : AbstractOperator
    {
        public LMAutoLocationOperator() { }

        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            if (dataStatus == DataStatus.NoChange) return;

            ICommonSettingService commonSettingSrv = ServiceFactory.getService<ICommonSettingService>();
            if (accountInfoDTO.Name == "LMAutoLocation")
            {
                bool newValue = accountInfoDTO.Value == "1";
                commonSettingSrv.LMAutoPosition(newValue);
            }
            else
            {
                commonSettingSrv.SyncDriverSet();
            }
        }
    }
}
