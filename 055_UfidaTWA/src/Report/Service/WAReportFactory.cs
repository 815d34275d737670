/*
 * Routes a report query to a matching report class by ReportName. Each call creates a new instance
 * of that class and returns its Execute result.
 */
namespace Ufida.T.WA.Report.Service
{
    using System;
    using System.Transactions;
    using Ufida.T.BAP.Base.Report;
    using Ufida.T.BAP.BusinessApplication.Report;
    using Ufida.T.EAP.Aop.Imp;

    [ServiceMethod(IsolationLevel=IsolationLevel.ReadUncommitted)]
    public class WAReportFactory : IReportQuery
    {
        public ReportQueryResult Execute(ReportQueryContext c)
        {
            //根据ReportName确定具体的表单
            switch (c.ReportName)
            {
                //加入税薪报表处理实例；
                case "WA_QyqekjsbbRpt":
                    return new WagesSettleTaxReport().Execute(c);
                case "WA_YearBonusTaxRpt":
                    return new YearBonusTaxRpt().Execute(c);
                case "WA_WagesSettleDetailRpt":
                    return new WagesSettleDetailRpt().Execute(c);
                case "WA_SalarySumRpt":
                    return new SalarySumRpt().Execute(c);
                case "WA_BankOfferRpt":
                    return new BankOfferRpt().Execute(c);
                default:
                    // Any ReportName not listed above ends in a plain Exception with no message.
                    throw new Exception();
            }
        }
    }
}
