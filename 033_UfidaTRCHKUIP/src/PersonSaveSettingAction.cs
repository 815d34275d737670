/*
 * Hands the whole request to PersonSaveSetting on the setting operation and returns an empty
 * YlfxLoadInfo as JSON, so success shows only as a return without an error message.
 */
using Ufida.T.EAP.Aop;
using Ufida.T.RCHK.DTO;
using Ufida.T.RCHK.Interface;

namespace Ufida.T.RCHK.UIP
{
    public class PersonSaveSettingAction:AbsAction<YlfxRequestContext,YlfxLoadInfo>
    {
        protected override void ExternalExcute(YlfxRequestContext paras)
        {
            YlfxLoadInfo loadInfo = new YlfxLoadInfo();
            NeedSerializerReturnData = true;
            ReturnData = loadInfo;
            ISettingOperation s = ServiceFactory.getService<ISettingOperation>(); 
            s.PersonSaveSetting(paras);
        }
    }
}
