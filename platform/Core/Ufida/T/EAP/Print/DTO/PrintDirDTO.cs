using System;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.Print.DTO
{
    /// <summary>打印目录 (ID, Name).</summary>
    [Serializable]
    [Table("eap_printdir")]
    public class PrintDirDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
