using System;
using Ufida.T.EAP.Domains;

namespace Ufida.T.SM.VoucherSetting.DTO
{
    /// <summary>单据类型（SM_VoucherType）</summary>
    [Serializable, Table("SM_VoucherType")]
    public class VoucherTypeDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
