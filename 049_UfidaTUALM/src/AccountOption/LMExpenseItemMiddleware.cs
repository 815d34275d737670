using Ufida.T.BAP.Base.AccountOption;
using Ufida.T.SM.DTO;
using Ufida.T.AA.FI.DTO;
using Ufida.T.AA.FI.Interface;
using Ufida.T.EAP.BusinessAspect;

namespace Ufida.T.UA.LM.AccountOption
{
    ///<summary>
    /// 物流费用项目到费用项目字典
    ///</summary>
    public class LMExpenseItemMiddleware : IGetAccMiddleware, IGetOrSetAccMiddleware<GetAccMiddlewareContext>
    {
        /// <summary>
        /// Holds no state and does no work when constructed.
        /// </summary>
        public LMExpenseItemMiddleware()
        {
        }

        public void Invork(GetAccMiddlewareContext ctx)
        {
        }
    }
}
