using System.Collections.Generic;

using Ufida.T.EAP.Domains;
using Lanmeria.TP.EAP.Translate.DTO;

using Ufida.T.IR.DTO;

namespace Ufida.T.IR.BP
{
    /// <summary>
    /// 单据生成的转换功能的定义说明
    /// 日期：2015-10-20
    /// </summary>
    public interface ITranslateRule
    {
        /// <summary>
        /// 基于方案配置设置转换规则
        /// </summary>
        /// <param name="schemeDTO">调账单转换方案</param>
        /// <param name="processInfo">转换方案</param>
        /// <param name="sourceVoucherDic">关联源单据转换方案说明</param>
        /// <param name="targetVoucherDic">生成的目标单据转换方案说明</param>
        void setTranslateRule(IRReconciliationSchemeDTO schemeDTO, ProcessInfo processInfo, Dictionary<string, VoucherDetailsInfo> sourceVoucherDic, Dictionary<string, VoucherDetailsInfo> targetVoucherDic);
    }
}
