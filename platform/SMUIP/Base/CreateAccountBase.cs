using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.SM.UIP.Base
{
    // The missing piece of the partial CreateAccountBase (compiled into 037): IUIPAccount's check and save, as the
    // piece beside it answers its other members (every step is useful); nothing of the folder overrides or calls them.
    public partial class CreateAccountBase
    {
        public virtual bool Validate(AccInformationDTO dto, DataStatus dataStatus)
        {
            return true;
        }

        public virtual bool Save(AccountStruct account, object data)
        {
            return true;
        }
    }
}
