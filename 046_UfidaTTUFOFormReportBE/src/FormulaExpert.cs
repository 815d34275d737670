/*
 * Groups report formulas by the formula type their function belongs to. CreateBusiFormulaList
 * loads all formulas and all formula types once. It then takes each entry's function name from its
 * value array and asks FindFormulaType to map that name to a type. Entries are collected into one
 * inner dictionary per type, keyed by the caller's original keys.
 */
using System.Collections.Generic;

namespace Ufida.T.TUFO.FormReport.BE
{
    using FormReport.DTO;
    public class FormulaExpert : ReportBusinessEntity
    {
        /// <summary>
        /// 解析公式
        /// </summary>
        private string[] ResolveOutFormula(string xml)
        {
            string[] formulaArr = new string[1];

            return formulaArr;
        }

        /// <summary>
        /// 获得公式所属类别
        /// </summary>
        private ReportFormulaTypeDTO FindFormulaType(List<ReportFormulaTypeDTO> formulaTypes, List<ReportFormulaDTO> formulas, string formulaName)
        {
            // Formula names are compared case-insensitively, and the search stops at the first
            // match. If no formula or no type matches, the result is this new empty
            // ReportFormulaTypeDTO.
            ReportFormulaTypeDTO formulaType = new ReportFormulaTypeDTO();

            foreach (ReportFormulaDTO formula in formulas)
            {
                if (string.Compare(formula.FormulaName, formulaName, true) == 0)
                {
                    string typeId = formula.TypeID;

                    foreach (ReportFormulaTypeDTO type in formulaTypes)
                    {
                        if (type.TypeID == typeId)
                        {
                            formulaType = type;
                            break;
                        }
                    }
                    break;
                }
            }
            return formulaType;
        }



        /// <summary>
        /// 根据公式得到公式类型
        /// </summary>
        public Dictionary<ReportFormulaTypeDTO, Dictionary<string, string[]>> CreateBusiFormulaList(Dictionary<string, string[]> FormulaDict)
        {
            List<ReportFormulaDTO> allFormulas = new ReportFormula().GetAllFormula("");
            List<ReportFormulaTypeDTO> allTypes = new ReportFormulaType().GetAllFormulaType();

            Dictionary<ReportFormulaTypeDTO, Dictionary<string, string[]>> returnValue = new Dictionary<ReportFormulaTypeDTO, Dictionary<string, string[]>>();
            ReportFormulaTypeDTO rtDTO;
            string funcName = string.Empty;

            Dictionary<string, string[]> dictValue;
            foreach (KeyValuePair<string, string[]> keypair in FormulaDict)
            {
                string[] outValue = keypair.Value;
                // The function name is the second-to-last element, so each value array needs at
                // least two elements. For {"A1","SUM","x"} the name is "SUM". Shorter arrays throw
                // IndexOutOfRangeException.
                funcName = outValue[outValue.Length - 2];
                rtDTO = FindFormulaType(allTypes, allFormulas, funcName);

                // Type DTOs are the outer keys, so how entries group depends on how
                // ReportFormulaTypeDTO compares for equality.
                if (!returnValue.ContainsKey(rtDTO))
                {
                    dictValue = new Dictionary<string, string[]>();
                    returnValue.Add(rtDTO, dictValue);
                }
                else
                {
                    dictValue = returnValue[rtDTO];
                }

                // If a key repeats within a type, the later value overwrites the earlier one.
                if (dictValue.ContainsKey(keypair.Key))
                {
                    dictValue[keypair.Key] = keypair.Value;
                }
                else
                {
                    dictValue.Add(keypair.Key, keypair.Value);
                }

                returnValue[rtDTO] = dictValue;
            }

            return returnValue;
        }
    }
}
