// Stand-in (037): platform types of Ufida.T.SM.DTO.CustomLogo that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.SM.DTO.CustomLogo
{
    public class CustomLogoDTO
    {
        public dynamic id { get; set; }
        public dynamic browserTitle { get; set; }
        public dynamic logo { get; set; }
        public dynamic imgUrl { get; set; }
        public dynamic logoLink { get; set; }
        public dynamic isCustom { get; set; }
        public dynamic cAcc_Num { get; set; }
        public dynamic cAcc_Name { get; set; }
    }

    public class LoginLogoValue
    {
        public dynamic Data { get; set; }
        public dynamic Code { get; set; }
        public dynamic Msg { get; set; }
    }

    public class PortalLogoInfor
    {
        public dynamic cAcc_Num { get; set; }
        public dynamic cAcc_Name { get; set; }
        public dynamic browserTitle { get; set; }
        public dynamic portalLogo { get; set; }
        public dynamic imgUrl { get; set; }
        public dynamic portalLogoLink { get; set; }
        public dynamic isCustomLogo { get; set; }
    }

    public class PortalLogoInforRet
    {
        public dynamic accounts { get; set; }
        public dynamic portalLogo { get; set; }
        public dynamic imgUrl { get; set; }
        public dynamic browserTitle { get; set; }
        public dynamic portalLogoLink { get; set; }
        public dynamic isCustomLogo { get; set; }
    }

    public class PortalLogoValue
    {
        public dynamic Code { get; set; }
        public dynamic Msg { get; set; }
        public dynamic Data { get; set; }
    }

    public class loginLogoInfor
    {
        public dynamic id { get; set; }
        public dynamic browserTitle { get; set; }
        public dynamic loginLogo { get; set; }
        public dynamic imgUrl { get; set; }
        public dynamic loginLogoLink { get; set; }
        public dynamic isCustomLogo { get; set; }
    }
}
