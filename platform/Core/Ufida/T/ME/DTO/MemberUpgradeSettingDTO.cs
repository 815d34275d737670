using System;
using System.Collections.Generic;

namespace Ufida.T.ME.DTO
{
    [Serializable]
    public class MemberUpgradeSettingDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
