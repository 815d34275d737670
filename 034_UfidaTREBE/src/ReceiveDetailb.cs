/*
 * Entity for ReceiveDetailbDTO; its OnDeleted override is empty and does not call the base.
 */
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.RE.DTO;

namespace Ufida.T.RE.BE
{
    /// <summary>
    /// 收款银行管理类
    /// </summary>
    public class ReceiveDetailb : BusinessEntityTemplate<ReceiveDetailbDTO>
    {
        protected override void OnDeleted()
        {

        }
    }
}
