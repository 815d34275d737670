/*
 * Middleware that sets HasRecords on the view model tag, telling the page whether the store stall
 * table holds any row.
 */
using System;
using Ufida.T.BAP.Base.AccountOption;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.DTO;

namespace Ufida.T.UA.AA.DR
{
    public class IsEnabledMultiKichenManageHasRecordMiddleware : IGetAccMiddleware, IGetOrSetAccMiddleware<GetAccMiddlewareContext>
    {
        public void Invork(GetAccMiddlewareContext ctx)
        {
            // COUNT(*) returns a single number, and anything above zero counts as having records,
            // so one row is enough.
            bool hasRecords = Convert.ToInt32(EAP.Dal.DBSessionFactory.getDBSession().findValue("SELECT COUNT(*) FROM dbo.AA_DR_Store_Stall")) > 0;
            
            if (hasRecords)
            {
                ctx.ViewModel.Tag.HasRecords = true;
            }
            else
            {
                ctx.ViewModel.Tag.HasRecords = false;
            }
        }

    }
}
