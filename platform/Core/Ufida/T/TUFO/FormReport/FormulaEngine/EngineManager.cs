/*
 * Evaluates a formula string with DataTable.Compute and returns the result as text; for example,
 * "2*(3+4)" gives "14".
 */
using System;
using System.Data;

namespace Ufida.T.TUFO.FormReport.FormulaEngine
{
    /// <summary>公式引擎：算出已代入单元值的四则运算式。</summary>
    public class EngineManager
    {
        public string CalculateFormula(string formula, string dsName)
        {
            return Convert.ToString(new DataTable().Compute(formula, string.Empty));
        }
    }
}
