using System;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.Print.DTO
{
    /// <summary>打印设计字段.</summary>
    [Serializable]
    [Table("eap_printdesignfield")]
    public class PrintDesignFieldDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
