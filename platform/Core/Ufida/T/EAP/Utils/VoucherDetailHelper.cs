/*
 * Counts a voucher's detail rows, leaving out rows whose Status is Destroy; a null list counts as
 * zero.
 */
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.Utils
{
    /// <summary>单据明细行的计数：不计标为删除（Destroy）的行。</summary>
    public static class VoucherDetailHelper<T> where T : DTO
    {
        public static int GetDetaiRowCount(IEnumerable<T> list)
        {
            return list == null ? 0 : list.Count(d => d.Status != DTOStatus.Destroy);
        }
    }
}
