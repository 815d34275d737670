using System.Data;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.Voucher.Formula
{
    /// <summary>
    /// Turns a voucher formula into C# expression text over the voucher DTO, its detail lines and
    /// a data row.
    /// </summary>
    public interface IFormulaAdapter
    {
        string FormulaTranslate(string oldFormula, DTO dto, string detailName = "", int detailIndex = 0, DataRow row = null);
    }
}
