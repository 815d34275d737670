/*
 * Entity for ShiftVoucherDetailDTO; all behaviour comes from the entity template.
 */
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.RE.DTO;

namespace Ufida.T.RE.BE
{
    public class ShiftVoucherDetail : BusinessEntityTemplate<ShiftVoucherDetailDTO>
    {
    }
}
