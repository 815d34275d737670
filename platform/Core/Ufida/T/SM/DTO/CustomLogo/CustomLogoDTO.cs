// Platform types of Ufida.T.SM.DTO.CustomLogo that 037 calls; only the members it calls.
using System;
using System.Collections.Generic;

namespace Ufida.T.SM.DTO.CustomLogo
{
    /// <summary>
    /// Logo settings of one account: browser title, logo, image URL, link target and whether a
    /// custom logo is used, along with the account's number and name.
    /// </summary>
    public class CustomLogoDTO
    {
        public int id { get; set; }
        public string browserTitle { get; set; }
        public string logo { get; set; }
        public string imgUrl { get; set; }
        public string logoLink { get; set; }
        public bool isCustom { get; set; }
        public string cAcc_Num { get; set; }
        public string cAcc_Name { get; set; }
    }

    /// <summary>
    /// Reply for the login page: a result code and message around a single logo record.
    /// </summary>
    public class LoginLogoValue
    {
        public loginLogoInfor Data { get; set; }
        public int Code { get; set; }
        public Ufida.T.SM.ReturnMessage Msg { get; set; }
    }

    /// <summary>
    /// Portal logo settings tied to one account, identified by its number and name.
    /// </summary>
    public class PortalLogoInfor
    {
        public string cAcc_Num { get; set; }
        public string cAcc_Name { get; set; }
        public string browserTitle { get; set; }
        public string portalLogo { get; set; }
        public string imgUrl { get; set; }
        public string portalLogoLink { get; set; }
        public bool isCustomLogo { get; set; }
    }

    /// <summary>
    /// Portal logo settings shared by a list of accounts, held as account strings, instead of
    /// naming a single account.
    /// </summary>
    public class PortalLogoInforRet
    {
        public List<string> accounts { get; set; }
        public string portalLogo { get; set; }
        public string imgUrl { get; set; }
        public string browserTitle { get; set; }
        public string portalLogoLink { get; set; }
        public bool isCustomLogo { get; set; }
    }

    /// <summary>
    /// Reply for the portal: a result code and message around a list of per-account logo records.
    /// </summary>
    public class PortalLogoValue
    {
        public int Code { get; set; }
        public Ufida.T.SM.ReturnMessage Msg { get; set; }
        public List<PortalLogoInfor> Data { get; set; }
    }

    /// <summary>
    /// Login logo record. Its custom flag is named isCustomLogo, whereas CustomLogoDTO calls it
    /// isCustom.
    /// </summary>
    public class loginLogoInfor
    {
        public int id { get; set; }
        public string browserTitle { get; set; }
        public string loginLogo { get; set; }
        public string imgUrl { get; set; }
        public string loginLogoLink { get; set; }
        public bool isCustomLogo { get; set; }
    }
}
