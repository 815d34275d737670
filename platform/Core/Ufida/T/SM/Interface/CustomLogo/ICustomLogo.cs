// Stand-in (037): platform types of Ufida.T.SM.Interface.CustomLogo that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.SM.Interface.CustomLogo
{
    public interface ICustomLogo
    {
        dynamic GetLoginLogo(params object[] args);
        dynamic DecImgBase64(params object[] args);
        dynamic SaveLoginLogo(params object[] args);
        dynamic GetAdminCaccNums(params object[] args);
        dynamic GetPortalLogoList(params object[] args);
        dynamic GetLogoImg(params object[] args);
        dynamic savePortalLogoList(params object[] args);
        dynamic GetLoginLogoImg(params object[] args);
    }
}
