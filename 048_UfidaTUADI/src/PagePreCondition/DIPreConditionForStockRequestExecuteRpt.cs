/*
 * Validates the stock request execution report page, rewriting the code ST7018 in any letter case
 * to DI3530 before handing all arguments to the base ReportPreCondition check.
 */
using Ufida.T.BAP.BusinessApplication.PagePreCondition;
using System;

namespace Ufida.T.UA.DI.PagePreCondition
{
    internal class DIPreConditionForStockRequestExecuteRpt : ReportPreCondition
    {
        public override void Validate(string url, string code, string[] functionCodes, params object[] pars)
        {
            if (code.Equals("ST7018", StringComparison.OrdinalIgnoreCase))      // ERP的备货请求单执行情况表
                code = "DI3530";
            base.Validate(url, code, functionCodes, pars);
        }
    } 
}
