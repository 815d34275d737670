namespace Ufida.T.EAP.FormReport.BE
{
    using System;
    using System.Collections.Generic;
    using Ufida.T.EAP.FormReport.DTO;
    using Ufida.T.EAP.FormReport.FormulaEngine;

    public class FormulaExpert : ReportBusinessEntity
    {
        /// <summary>
        /// Always returns a one-element array whose only entry is null; xml is not read.
        /// </summary>
        private string[] ResolveOutFormula(string xml)
        {
            string[] strArray = new string[1];
            
            return strArray;
        }

    

        /// <summary>
        /// Finds the first formula whose name matches, ignoring case, and returns the type with its
        /// TypeID. If there is no match, it returns a new, empty DTO.
        /// </summary>
        private ReportFormulaTypeDTO FindFormulaType(List<ReportFormulaTypeDTO> list1, List<ReportFormulaDTO> list2, string formulaName)
        {
            ReportFormulaTypeDTO edto = new ReportFormulaTypeDTO();
            foreach (ReportFormulaDTO entity in list2)
            {
                if (string.Compare(entity.FormulaName, formulaName, true) == 0)
                {
                    string tTypeID = entity.TypeID;
                    foreach (ReportFormulaTypeDTO edto2 in list1)
                    {
                        if (edto2.TypeID == tTypeID)
                        {
                            edto = edto2;
                            break;
                        }
                    }
                    break;
                }
            }
            return edto;
        }

        /// <summary>
        /// Groups the entries of FormulaDict by formula type. The formula name is taken from the
        /// second-to-last array element, so for {"A","SUM","x"} it is "SUM".
        /// </summary>
        public Dictionary<ReportFormulaTypeDTO, Dictionary<string, string[]>> CreateBusiFormulaList(Dictionary<string, string[]> FormulaDict)
        {
            List<ReportFormulaDTO> formulaList = new ReportFormula().GetAllFormula();
            List<ReportFormulaTypeDTO> formulaTypeList = new ReportFormulaType().GetAllFormulaType();
            Dictionary<ReportFormulaTypeDTO, Dictionary<string, string[]>> dictionary2 = new Dictionary<ReportFormulaTypeDTO, Dictionary<string, string[]>>();
            ReportFormulaTypeDTO item = null;
            string formulaName = "";
            foreach (KeyValuePair<string, string[]> pair in FormulaDict)
            {
                string[] strArray = pair.Value;
                // An array with fewer than two elements throws here, outside the try block, and
                // stops the whole call.
                formulaName = strArray[strArray.Length - 2];
                item = this.FindFormulaType(formulaTypeList, formulaList, formulaName);
                try
                {
                    Dictionary<string, string[]> dictionary;
                    // The DTO is the dictionary key, so unmatched formulas each get a fresh empty
                    // DTO. Unless the DTO defines its own equality, each of them forms its own
                    // group.
                    if (!dictionary2.ContainsKey(item))
                    {
                        dictionary = new Dictionary<string, string[]>();
                        dictionary2.Add(item, dictionary);
                    }
                    else
                    {
                        dictionary = dictionary2[item];
                    }
                    // When the key appears again within a group, the later value replaces the
                    // earlier one.
                    if (dictionary.ContainsKey(pair.Key))
                    {
                        dictionary[pair.Key] = pair.Value;
                    }
                    else
                    {
                        dictionary.Add(pair.Key, pair.Value);
                    }
                    dictionary2[item] = dictionary;
                }
                catch (Exception)
                {
                }
            }
            return dictionary2;
        }
    }
}
