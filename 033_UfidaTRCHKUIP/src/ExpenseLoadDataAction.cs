/*
 * Loads the chart data for the expense analysis report, optionally refreshing the data pool first,
 * and returns it as a serialized YlfxLoadInfo through AbsAction.Excute.
 */
using System.Collections.Generic;
using Ufida.T.EAP.Aop;
using Ufida.T.RCHK.DTO;
using Ufida.T.RCHK.DTO.RequestDto;
using Ufida.T.RCHK.Interface;

namespace Ufida.T.RCHK.UIP
{
    public class ExpenseLoadDataAction : AbsAction<YlfxRequestContext,YlfxLoadInfo>
    {
        public static bool isFirst = true;
        private IRCHKReportService rCHKReportService = ServiceFactory.getService<IRCHKReportService>();

        protected override void ExternalExcute(YlfxRequestContext paras)
        {
            // A refresh request rebuilds the data pool before reading, so the charts show current
            // data; other requests read what is already there.
            if (paras.fromAction == "refresh")
            {
                //执行数据池
                IRCHKRun iRCHKRun = ServiceFactory.getService<IRCHKRun>();
                iRCHKRun.RCHKRunDataPool();

            }

            YlfxLoadInfo rts = new YlfxLoadInfo();
            rts.roots = new Dictionary<string, Root>();
            rts.roots = ExpenseGetChartData(paras);

            // Turns on JSON output so Excute serializes the roots map instead of calling ToString
            // on it.
            NeedSerializerReturnData = true;
            ReturnData = rts;
        }

        public Dictionary<string, Root> ExpenseGetChartData(YlfxRequestContext paras)
        {
            return rCHKReportService.ExpenseGetChartData(paras);
        }

    }
}
