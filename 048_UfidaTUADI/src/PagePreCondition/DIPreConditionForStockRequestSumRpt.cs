/*
 * Validates the stock request summary report page, rewriting the code ST6034 in any letter case to
 * DI3510 before handing all arguments to the base ReportPreCondition check.
 */
using Ufida.T.BAP.BusinessApplication.PagePreCondition;
using System;

namespace Ufida.T.UA.DI.PagePreCondition
{
    internal class DIPreConditionForStockRequestSumRpt : ReportPreCondition
    {
        public override void Validate(string url, string code, string[] functionCodes, params object[] pars)
        {

            if (code.Equals("ST6034", StringComparison.OrdinalIgnoreCase))      // ERP的备货请求单汇总表
                code = "DI3510";
            base.Validate(url, code, functionCodes, pars);
        }
    }
}
