using System;

namespace Ufida.T.AA.FI.DTO
{
    /// <summary>工资项目（AA_SalaryItem）</summary>
    [Serializable]
    public class SalaryItemDTO : Ufida.T.EAP.Domains.DTO { }
}
