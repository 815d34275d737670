/*
 * Contract for a warning source: it returns warning rows for a parameter with a sort clause, gives
 * one configuration or the full list, and counts records overall, per configuration or in pages.
 */
using System.Collections.Generic;
using Ufida.T.EAP.Data;

namespace Ufida.T.UIP.ForcastWarning
{
    public interface IForcastWarning
    {

        UFTable GetWarningData(string warningParameter,string orderByClause);

        WarningConfigInfo GetWarningConfigInfo(string warningParameter);

        //获得预警记录数
        int GetWarningRecordCount();

        //获得预警配置列表
        IList<WarningConfigInfo> GetWarningConfigInfos();

        //获得预警记录数，用于查询预警提示条数
        int GetWarningRecordCount(WarningConfigInfo warningInfo);


        int GetWarningRecordPageCount();

    }
}
