// Platform types of Ufida.T.SM.Interface.CustomLogo that 037 calls; only the members it calls.
using System;
using System.Collections.Generic;
using Ufida.T.SM.DTO.CustomLogo;

namespace Ufida.T.SM.Interface.CustomLogo
{
    /// <summary>
    /// Reads and saves the login logo and the per-account portal logos as DTOs. It also returns
    /// image strings for login or one account, and decodes a base64 image into a string-keyed map.
    /// </summary>
    public interface ICustomLogo
    {
        CustomLogoDTO GetLoginLogo();
        Dictionary<string, string> DecImgBase64(string imgBase64);
        void SaveLoginLogo(CustomLogoDTO dto);
        List<string> GetAdminCaccNums();
        List<CustomLogoDTO> GetPortalLogoList(List<string> accNums);
        string GetLogoImg(string accNum);
        void savePortalLogoList(List<CustomLogoDTO> dtos);
        string GetLoginLogoImg();
    }
}
