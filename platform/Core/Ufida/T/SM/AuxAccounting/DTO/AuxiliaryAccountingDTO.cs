/*
 * Serializable auxiliary accounting item, carrying its description, the archive DTO class it uses
 * and whether it is applied.
 */
using System;

namespace Ufida.T.SM.AuxAccounting.DTO
{
    /// <summary>辅助核算项(DTOName为档案DTO类名，如PersonDTO)</summary>
    [Serializable]
    public partial class AuxiliaryAccountingDTO : Ufida.T.EAP.Domains.DTO
    {
        public string Description { get; set; }
        public string DTOName { get; set; }
        public bool IsApply { get; set; }
    }
}
