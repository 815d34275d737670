using System.Collections.Generic;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Core;

namespace Ufida.T.UIP.ForcastWarning
{
    /// <summary>
    /// 预警配置接口
    /// </summary>
    public interface IForcastWarning
    {
        /// <summary>
        /// 按更新时间获取单据预警记录
        /// </summary>
        /// <param name="warningParameter">预警配置参数</param>
        /// <param name="orderByClause">排序字符串，空串表示默认排序</param>
        /// <returns></returns>
        UFTable GetWarningData(string warningParameter,string orderByClause);
        /// <summary>
        /// 获取预警信息类，对单据预警编辑进行设置
        /// </summary>
        /// <param name="warningParameter">预警参数串</param>
        /// <returns>预警信息</returns>
        WarningConfigInfo GetWarningConfigInfo(string warningParameter);
        /// <summary>
        /// 获取单据预警总记录数
        /// </summary>
        /// <returns></returns>
        int GetWarningRecordCount();
        /// <summary>
        /// 获取单据预警配置信息列表
        /// </summary>
        /// <returns></returns>
        IList<WarningConfigInfo> GetWarningConfigInfos();
        /// <summary>
        /// 获取预警单数量(3.0新接口)
        /// </summary>
        /// <param name="warningInfo">预警信息</param> 
        /// <returns>预警单总记录数</returns>
        int GetWarningRecordCount(WarningConfigInfo warningInfo);
        /// <summary>
        /// 获取单据预警页数 
        /// </summary>
        /// <returns></returns>
        int GetWarningRecordPageCount();
    }
}
