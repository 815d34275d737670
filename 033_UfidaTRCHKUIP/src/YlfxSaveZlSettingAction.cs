/*
 * Saves all settings by passing the request context to the setting service, and replies with a
 * freshly created load-info object.
 */
using Ufida.T.RCHK.DTO;
using Ufida.T.EAP.Aop;
using Ufida.T.RCHK.Interface;

namespace Ufida.T.RCHK.UIP
{
  public class YlfxSaveZlSettingAction: AbsAction<YlfxRequestContext, YlfxLoadInfo>
  {
    protected override void ExternalExcute(YlfxRequestContext paras)
    {
      // Nothing here fills this object after construction, even once the save runs.
      var info = new YlfxLoadInfo();
      this.NeedSerializerReturnData = true;
      this.ReturnData = info;
      var srv = ServiceFactory.getService<ISettingOperation>();
      srv.saveAllSetting(paras);
    }

  }
}
