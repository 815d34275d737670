using System;
using System.Collections.Generic;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.DTS.DTO;

namespace Ufida.T.UIP.DataExchange.Facade
{
    //数据导入导出接口
    /// <summary>
    /// 导入导出接口
    /// </summary>
    public interface IDataExchange
    {   
        /// <summary>
        /// 验证目标账套和源账套是否可以执行复制
        /// </summary>
        /// <param name="srcAccoutDBInfo"></param>
        /// <param name="targetAccoutDBInfo"></param>
        /// <param name="voucherName">单据名称</param>
        /// <returns></returns>
        bool Validate(DBInfo srcAccoutDBInfo, DBInfo targetAccoutDBInfo,string voucherName);

        OperateLogs CopyData(DBInfo targetAccoutDBInfo, //目标账套数据库信息
                            DBInfo srcAccoutDBInfo, 
                            string voucherName, //单据名称
                            System.Collections.Generic.Dictionary<string, Object> options//选项
                           );
    }
}
