using System;
using System.Collections.Generic;

namespace Ufida.T.ME.DTO
{
    [Serializable]
    public class IntegralForGiftSettingDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
