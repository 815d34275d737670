using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.SM.UIP.Base
{
    // The missing piece of the partial OptionBase (compiled into 037): IUIPAccount's check, as its Save beside it
    // answers (true); nothing of the folder overrides or calls it.
    public partial class OptionBase
    {
        public virtual bool Validate(AccInformationDTO dto, DataStatus dataStatus)
        {
            return true;
        }
    }
}
