/*
 * Groups the entries of a caller's formula dictionary by formula type. CreateBusiFormulaList loads
 * every formula and every formula type. For each entry it takes the formula name from the
 * second-to-last element of the entry's value array. It then asks FindFormulaType for the matching
 * type and files the entry under that type's inner dictionary.
 */
namespace Ufida.T.EAP.FormReport.BE
{
    using System;
    using System.Collections.Generic;
    using Ufida.T.EAP.FormReport.DTO;
    using Ufida.T.EAP.FormReport.FormulaEngine;

    public class FormulaExpert : ReportBusinessEntity
    {
        private string[] ResolveOutFormula(string xml)
        {
            string[] formulaParts = new string[1];
            
            return formulaParts;
        }

    

        /// <summary>
        /// Finds the first formula whose FormulaName equals formulaName ignoring case, then the
        /// first type with that formula's TypeID; if either search finds nothing, the result is the
        /// new DTO built on the first line, never null.
        /// </summary>
        private ReportFormulaTypeDTO FindFormulaType(List<ReportFormulaTypeDTO> formulaTypes, List<ReportFormulaDTO> formulas, string formulaName)
        {
            ReportFormulaTypeDTO matchedType = new ReportFormulaTypeDTO();
            foreach (ReportFormulaDTO entity in formulas)
            {
                if (string.Compare(entity.FormulaName, formulaName, true) == 0)
                {
                    string tTypeID = entity.TypeID;
                    foreach (ReportFormulaTypeDTO formulaType in formulaTypes)
                    {
                        if (formulaType.TypeID == tTypeID)
                        {
                            matchedType = formulaType;
                            break;
                        }
                    }
                    break;
                }
            }
            return matchedType;
        }

        public Dictionary<ReportFormulaTypeDTO, Dictionary<string, string[]>> CreateBusiFormulaList(Dictionary<string, string[]> FormulaDict)
        {
            List<ReportFormulaDTO> formulaList = new ReportFormula().GetAllFormula();
            List<ReportFormulaTypeDTO> formulaTypeList = new ReportFormulaType().GetAllFormulaType();
            Dictionary<ReportFormulaTypeDTO, Dictionary<string, string[]>> formulasByType = new Dictionary<ReportFormulaTypeDTO, Dictionary<string, string[]>>();
            ReportFormulaTypeDTO item = null;
            string formulaName = "";
            foreach (KeyValuePair<string, string[]> pair in FormulaDict)
            {
                string[] formulaParts = pair.Value;
                // The name is the second-to-last element, e.g. index 2 of a four-element array; an
                // array of fewer than two elements throws IndexOutOfRangeException here, outside
                // the try, so the exception leaves the method.
                formulaName = formulaParts[formulaParts.Length - 2];
                item = this.FindFormulaType(formulaTypeList, formulaList, formulaName);
                try
                {
                    Dictionary<string, string[]> typeFormulas;
                    // A type gets its own inner dictionary the first time it is seen, and later
                    // entries of that type reuse it; an entry key seen again replaces the stored
                    // array.
                    if (!formulasByType.ContainsKey(item))
                    {
                        typeFormulas = new Dictionary<string, string[]>();
                        formulasByType.Add(item, typeFormulas);
                    }
                    else
                    {
                        typeFormulas = formulasByType[item];
                    }
                    if (typeFormulas.ContainsKey(pair.Key))
                    {
                        typeFormulas[pair.Key] = pair.Value;
                    }
                    else
                    {
                        typeFormulas.Add(pair.Key, pair.Value);
                    }
                    formulasByType[item] = typeFormulas;
                }
                catch (Exception)
                {
                }
            }
            return formulasByType;
        }
    }
}
