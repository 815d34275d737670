using System;
using System.Collections.Generic;

namespace Ufida.T.ME.DTO
{
    [Serializable]
    public class IntegralSteadCashSettingDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
