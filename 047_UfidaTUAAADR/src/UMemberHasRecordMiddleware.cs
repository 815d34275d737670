/*
 * Middleware that sets two flags on the view model tag. overdue is true when the member service
 * call throws a BusinessException, and HasRecodes is true when DR_Token holds a row with MallType
 * 51807 or 51808.
 */
using System.Linq;
using Ufida.T.AA.DR.Interface;
using Ufida.T.BAP.Base.AccountOption;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.SM.DTO;

namespace Ufida.T.UA.AA.DR
{
    public class UMemberHasRecordMiddleware : IGetAccMiddleware, IGetOrSetAccMiddleware<GetAccMiddlewareContext>
    {
        public void Invork(GetAccMiddlewareContext ctx)
        {
            bool overdue = false;
            IMember member = ServiceFactory.getService<IMember>();
            try
            {
                // Only BusinessException is caught; any other exception escapes and leaves both
                // flags unset.
                member.HandleWeChatMarketingBuyInfo();
            }
            catch (BusinessException)
            {
                overdue = true;
            }

            ctx.ViewModel.Tag.overdue = overdue;
            // Loads every matching row but only checks the count, so one matching token is enough.
            if (EAP.Dal.DBSessionFactory.getDBSession().findDataTable("select * from DR_Token where MallType in ('51807','51808')").Rows.Count > 0)
            {
                ctx.ViewModel.Tag.HasRecodes = true;
            }
            else
            {
                ctx.ViewModel.Tag.HasRecodes = false;
            }
        }
    }
}
