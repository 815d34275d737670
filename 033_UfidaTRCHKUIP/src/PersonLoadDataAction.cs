/*
 * Loads every chart of the person analysis report into a YlfxLoadInfo and returns it as JSON
 * through AbsAction.Excute. A refresh request first reruns the data pool so the charts are read
 * from fresh data.
 */
using System.Collections.Generic;
using Ufida.T.EAP.Aop;
using Ufida.T.RCHK.DTO;
using Ufida.T.RCHK.DTO.RequestDto;
using Ufida.T.RCHK.Interface;

namespace Ufida.T.RCHK.UIP
{
    public class PersonLoadDataAction:AbsAction<YlfxRequestContext,YlfxLoadInfo>
    {
        public static bool isFirst = true;
        private IRCHKReportService rCHKReportService = ServiceFactory.getService<IRCHKReportService>();

        protected override void ExternalExcute(YlfxRequestContext paras)
        {
            if (paras.fromAction == "refresh")
            {
                //执行数据池
                IRCHKRun iRCHKRun = ServiceFactory.getService<IRCHKRun>();
                iRCHKRun.RCHKRunDataPool();
                
            }

            YlfxLoadInfo rts = new YlfxLoadInfo();
            rts.roots = new Dictionary<string, Root>();
            // The map returned by the report service replaces the empty one created just above.
            rts.roots = PersonGetChartData(paras);

            NeedSerializerReturnData = true;
            ReturnData = rts; 
        }

        /// <summary>
        /// Fetches a single chart by key through the report service instead of the whole map.
        /// </summary>
        public Root PersonGetChartData(YlfxRequestContext paras,string key)
        {
            return rCHKReportService.PersonGetChartData(paras,key);
        }

        public Dictionary<string, Root> PersonGetChartData(YlfxRequestContext paras)
        {
            return rCHKReportService.PersonGetChartData(paras);
        }

    }
}
