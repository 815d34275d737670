using System;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.Print.DTO
{
    /// <summary>打印模板.</summary>
    [Serializable]
    [Table("eap_printtemplate")]
    public partial class PrintTemplateDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
