using System;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.Print.DTO
{
    /// <summary>报表的打印选项.</summary>
    [Serializable]
    [Table("eap_printoption")]
    public class PrintOptionDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
