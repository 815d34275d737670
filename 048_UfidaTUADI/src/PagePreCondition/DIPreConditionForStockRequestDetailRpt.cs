/*
 * Validates the stock request detail report page, rewriting the code ST4025 in any letter case to
 * DI3501 before handing all arguments to the base ReportPreCondition check.
 */
using Ufida.T.BAP.BusinessApplication.PagePreCondition;
using System;

namespace Ufida.T.UA.DI.PagePreCondition
{
    internal class DIPreConditionForStockRequestDetailRpt : ReportPreCondition
    {
        public override void Validate(string url, string code, string[] functionCodes, params object[] pars)
        {

            if (code.Equals("ST4025", StringComparison.OrdinalIgnoreCase))      // ERP的备货请求单明细表
                code = "DI3501";
            base.Validate(url, code, functionCodes, pars);
        }
    }
}
