using System;

namespace Ufida.T.AA.DTO
{
    /// <summary>地区</summary>
    [Serializable]
    public class DistrictDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
