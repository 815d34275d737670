/*
 * Entity for ReceiveDetailDTO whose OnDeleted override is empty and skips the base call.
 */
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.RE.DTO;

namespace Ufida.T.RE.BE
{
    public class ReceiveDetail : BusinessEntityTemplate<ReceiveDetailDTO>
    {
        protected override void OnDeleted()
        {

        }
    }
}
