/*
 * Rewrites a voucher formula into C#-style expression text that refers to a DTO, one item of its
 * detail collection, or values from a DataRow. FormulaTranslate tokenizes the formula with
 * StringParser.SymbolParser and uses reflection to find the detail collection named by detailName.
 * It then rewrites each token in order. Identifiers become member paths such as dto.X or
 * dto.Detail[i].Y, dynamic-property lookups, or literal values taken from the row. Real literals,
 * and integers next to an operator, gain an M suffix, and single-quoted strings become
 * double-quoted. AdaptUtils supplies the regex checks that choose between decimal literals and
 * Convert.ToDecimal wrapping, and that decide which tokens count as arithmetic operators.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Voucher.Formula.StringToLambda.Core.StringParser;

namespace Ufida.T.EAP.Voucher.Formula
{
    public static class AdaptUtils
    {
        /// <summary>
        /// Requires exactly one dot, with an optional sign and optional digits on either side:
        /// "1.5", "-.5" and "3." match, while "12" has no dot and fails. Callers therefore pair it
        /// with IsInt to cover whole numbers.
        /// </summary>
        public static bool IsNumeric(string value)
        {
            return Regex.IsMatch(value, @"^[+-]?\d*[.]\d*$");
        }

        /// <summary>
        /// Accepts an optional sign followed by digits only, so "12" and "-3" match and "1.5"
        /// fails. Callers test it before IsNumeric, and the result picks between a ".0M" and an "M"
        /// suffix.
        /// </summary>
        public static bool IsInt(string value)
        {
            return Regex.IsMatch(value, @"^[+-]?\d*$");
        }

        public static bool IsString(string value)
        {
            // Only text already wrapped in double quotes counts; a value like abc fails.
            return Regex.IsMatch(value, "^\".*\"$");
        }

        /// <summary>
        /// Relies on DateTime.TryParse, so the outcome follows the current culture's date formats;
        /// the parsed value itself is discarded.
        /// </summary>
        public static bool IsDate(string value)
        {
            DateTime dt;
            return DateTime.TryParse(value, out dt);
        }

        /// <summary>
        /// Only the five arithmetic tokens +, *, -, % and / count here. Integers next to any other
        /// token, such as a comparison or a comma, keep their plain form.
        /// </summary>
        public static bool IsMathOperator(StringParser.TokenId tokenId)
        {
            return (tokenId == StringParser.TokenId.Plus)
                   || (tokenId == StringParser.TokenId.Asterisk)
                   || (tokenId == StringParser.TokenId.Minus)
                   || (tokenId == StringParser.TokenId.Percent)
                   || (tokenId == StringParser.TokenId.Slash);
        }
    }

    /// <summary>
    /// Holds no per-call state: each call works only from its arguments and the shared read-only
    /// pattern.
    /// </summary>
    public class DetailFormulaAdapter : IFormulaAdapter
    {
        /// <summary>
        /// The pattern is unanchored and case-insensitive. It matches any text containing "userdef"
        /// with at least one non-space character before and after it, e.g. "cUserDef1", but not a
        /// bare "userdef1".
        /// </summary>
        private readonly Regex _regUsrDef = new Regex(@"\S+userdef\S+",
            RegexOptions.Singleline | RegexOptions.IgnoreCase);
        /// <summary>
        /// detailName picks a collection property on the DTO, and detailIndex picks the item in it
        /// whose properties and dynamic fields identifiers may refer to. row supplies column values
        /// that are inlined as literals. With the defaults, no detail or row lookup can match, so
        /// only voucher.* identifiers and literals are rewritten.
        /// </summary>
        public string FormulaTranslate(string oldFormula, DTO dto, string detailName = "", int detailIndex = 0, DataRow row = null)
        {
            var tokens = StringParser.SymbolParser.Build(oldFormula);
            var prop = dto.GetType().GetProperties();
            // When no property has this name, detailPropList stays empty and both dynamic lists
            // stay null, which disables the detail branches below.
            var detailType = prop.FirstOrDefault(p => p.Name == detailName);
            IList<PropertyInfo> detailPropList = new List<PropertyInfo>();
            IList dynamicKeyList = null;
            IList dynamicValueList = null;
            if (detailType != null)
            {
                // The item type is taken from the first generic argument of the property type, so
                // the detail property must be a generic collection such as List<T>. First throws
                // if the type has no generic arguments.
                detailPropList = detailType.PropertyType.GetGenericArguments().First().GetProperties();
                var detailList = detailType.GetValue(dto, null) as IList;
                if (detailList != null)
                {
                    // Both lists are read from the item at detailIndex; an index past the end
                    // throws, and First throws when the item type lacks either property. Keys and
                    // values are matched by position further down.
                    dynamicKeyList = detailPropList.First(sp => sp.Name == "DynamicPropertyKeys").GetValue(detailList[detailIndex], null) as IList;
                    dynamicValueList = detailPropList.First(sp => sp.Name == "DynamicPropertyValues").GetValue(detailList[detailIndex], null) as IList;
                }
            }


            // Every source token adds exactly one output token, so the output keeps the source's
            // token order.
            var newFormula = new List<StringParser.Token>();
            for (var i = 0; i < tokens.Count; i++)
            {
                if (tokens[i].ID == StringParser.TokenId.Identifier)
                {
                    // Splitting on dots lets "voucher.X" name a header field. For other
                    // identifiers, the detail and row lookups below use only the part before the
                    // first dot.
                    var tokenStr = tokens[i].Text.Split('.');
                    // Only the second segment of a voucher reference is read; any segments after
                    // it play no part.
                    if ((tokenStr.Length > 1) && tokenStr[0] == "voucher")
                    {
                        var headTokenStr = tokenStr[1].Split('_');
                        // A real DTO property is tried first: voucher.Amount becomes dto.Amount
                        // when the DTO has an Amount property.
                        if (prop.Any(p => p.Name == tokenStr[1]))
                        {
                            newFormula.Add(
                              new StringParser.Token
                              {
                                  ID = tokens[i].ID,
                                  Index = tokens[i].Index,
                                  Text = $"dto.{tokenStr[1]}"
                              });
                        }
                        else if (headTokenStr.Length == 2 && _regUsrDef.IsMatch(headTokenStr[1]) &&
                                 dto.GetType().GetProperty(headTokenStr[0]) != null)
                        {
                            // Handles voucher.A_B, where B matches the user-defined pattern and A
                            // is a DTO property. B is looked up among the dynamic keys of A's
                            // value, and actived records whether a match produced a token.
                            bool actived = false;
                            object value = dto.GetType().GetProperty(headTokenStr[0]).GetValue(dto);
                            if (value != null)
                            {
                                PropertyInfo DynamicPropertyKeysInfo =
                                    value.GetType().GetProperty("DynamicPropertyKeys");
                                PropertyInfo DynamicPropertyValuesInfo =
                                    value.GetType().GetProperty("DynamicPropertyValues");
                                if (DynamicPropertyKeysInfo != null && DynamicPropertyValuesInfo != null)
                                {
                                    // Both lists must be ArrayList instances; any other list type
                                    // leaves them null, and the code falls through to the plain
                                    // member path.
                                    var DynamicPropertyKeys =
                                        DynamicPropertyKeysInfo.GetValue(value) as ArrayList;
                                    var DynamicPropertyValues =
                                        DynamicPropertyValuesInfo.GetValue(value) as ArrayList;
                                    if (DynamicPropertyKeys != null && DynamicPropertyValues != null)
                                    {
                                        // Keys and values are parallel lists: the value at the
                                        // matching key's position is referenced by that same
                                        // index, and only the first matching key is used.
                                        for (int a = 0; a < DynamicPropertyKeys.Count; a++)
                                        {
                                            if (DynamicPropertyKeys[a].ToString() == headTokenStr[1])
                                            {
                                                string formula = string.Empty;
                                                // Concatenating with string.Empty turns a null value
                                                // into an empty string, so null and empty values
                                                // both become the literal 0.
                                                if (DynamicPropertyValues[a] + string.Empty == string.Empty)
                                                {
                                                    formula = "0";
                                                }
                                                else if (AdaptUtils.IsNumeric(DynamicPropertyValues[a].ToString()) ||
                                                         AdaptUtils.IsInt(DynamicPropertyValues[a].ToString()))
                                                {
                                                    // A numeric-looking value is emitted as a
                                                    // Convert.ToDecimal call on the DTO member rather
                                                    // than inlined. For example, a match at index 2
                                                    // under Customer gives
                                                    // Convert.ToDecimal(dto.Customer.DynamicPropertyValues[2].ToString()).
                                                    formula = $"Convert.ToDecimal(dto.{headTokenStr[0]}.DynamicPropertyValues[{a}].ToString())";
                                                }
                                                else
                                                {
                                                    formula =
                                                        $"dto.{headTokenStr[0]}.DynamicPropertyValues[{a}]";
                                                }
                                                newFormula.Add(
                              new StringParser.Token
                              {
                                  ID = tokens[i].ID,
                                  Index = tokens[i].Index,
                                  Text = formula
                              });
                                                actived = true;
                                                break;
                                            }
                                        }

                                    }
                                }
                            }

                            // With no matching key, voucher.Customer_cUserDef1 falls back to the
                            // member path dto.Customer.cUserDef1.
                            if (!actived)
                            {
                                newFormula.Add(
                                              new StringParser.Token
                                              {
                                                  ID = tokens[i].ID,
                                                  Index = tokens[i].Index,
                                                  Text = $"dto.{string.Join(".", headTokenStr)}"
                                              });
                            }
                        }
                        else
                        {
                            // Otherwise the second segment is looked up among the DTO's own
                            // dynamic keys. The same choice applies as for a header member: 0,
                            // Convert.ToDecimal, or a plain reference.
                            var actived = false;
                            for (var a = 0; a < dto.DynamicPropertyKeys.Count; a++)
                            {
                                if (dto.DynamicPropertyKeys[a].ToString() == tokenStr[1])
                                {
                                    string formula = string.Empty;
                                    if (dto.DynamicPropertyValues[a] + string.Empty == string.Empty)
                                    {
                                        formula = "0";
                                    }
                                    else if (AdaptUtils.IsNumeric(dto.DynamicPropertyValues[a].ToString()) ||
                                             AdaptUtils.IsInt(dto.DynamicPropertyValues[a].ToString()))
                                    {
                                        formula = $"Convert.ToDecimal(dto.DynamicPropertyValues[{a}].ToString())";
                                    }
                                    else
                                    {
                                        formula =
                                            $"dto.DynamicPropertyValues[{a}]";
                                    }
                                    newFormula.Add(
                                                  new StringParser.Token
                                                  {
                                                      ID = tokens[i].ID,
                                                      Index = tokens[i].Index,
                                                      Text = formula
                                                  });
                                    actived = true;
                                    break;
                                }
                            }

                            // When no dynamic key matched, an underscore-separated name becomes a
                            // dotted member path, so voucher.Dept_Code becomes dto.Dept.Code. A
                            // name with no underscore keeps its original voucher.X text.
                            if (!actived)
                            {
                                var blockToken = tokenStr[1].Split('_');
                                if (blockToken.Length > 1)
                                {
                                    newFormula.Add(
                                                  new StringParser.Token
                                                  {
                                                      ID = tokens[i].ID,
                                                      Index = tokens[i].Index,
                                                      Text = $"dto.{string.Join(".", blockToken)}"
                                                  });
                                  
                                }
                                else
                                    newFormula.Add(tokens[i]);
                            }
                        }
                    }
                    else if (dynamicKeyList != null && dynamicValueList != null &&
                             dynamicKeyList.Cast<string>().Any(dp => dp == tokens[i].Text))
                    {
                        // An identifier equal to a dynamic key of the selected detail item
                        // resolves by position. For example, key index 1 of item 0 in Details
                        // gives dto.Details[0].DynamicPropertyValues[1], wrapped in
                        // Convert.ToDecimal when the value looks numeric. The Any check guarantees
                        // this loop adds one token.
                        for (var a = 0; a < dynamicKeyList.Count; a++)
                        {
                            if (dynamicKeyList[a].ToString() == tokens[i].Text)
                            {
                                string formula = string.Empty;
                                if (dynamicValueList[a] + string.Empty == string.Empty)
                                {
                                    formula = "0";
                                }
                                else if (AdaptUtils.IsNumeric(dynamicValueList[a].ToString()) ||
                                         AdaptUtils.IsInt(dynamicValueList[a].ToString()))
                                {
                                    formula = $"Convert.ToDecimal(dto.{detailName}[{detailIndex}].DynamicPropertyValues[{a}].ToString())";
                                }
                                else
                                {
                                    formula =
                                        $"dto.{detailName}[{detailIndex}].DynamicPropertyValues[{a}]";
                                }
                                newFormula.Add(
                                              new StringParser.Token
                                              {
                                                  ID = tokens[i].ID,
                                                  Index = tokens[i].Index,
                                                  Text = formula
                                              });
                                break;
                            }
                        }
                    }
                    else if (row != null && row.Table.Columns.Contains($"{detailName}_{tokenStr[0]}"))
                    {
                        // A column named detailName_identifier is tried before a column named by
                        // the bare identifier. Its current value is inlined as a literal: 5
                        // becomes 5.0M, 2.5 becomes 2.5M, and non-numeric text is inserted without
                        // quotes.
                        var  fileName = $"{detailName}_{tokenStr[0]}";
                        var dataValue = row[fileName].ToString();
                            newFormula.Add(
                                              new StringParser.Token
                                              {
                                                  ID = tokens[i].ID,
                                                  Index = tokens[i].Index,
                                                  Text = AdaptUtils.IsInt(dataValue)
                                                      ? $"{row[fileName]}.0M"
                                                      : AdaptUtils.IsNumeric(dataValue) ? $"{row[fileName]}M" : dataValue
                                              });
                    }
                    else if (row != null && row.Table.Columns.Contains(tokenStr[0]))
                    {
                        // Same inlining for a column named by the identifier alone; integer values
                        // gain .0M so they enter decimal arithmetic.
                        var dataValue = row[tokenStr[0]].ToString();
                        
                        newFormula.Add(
                                      new StringParser.Token
                                      {
                                          ID = tokens[i].ID,
                                          Index = tokens[i].Index,
                                          Text = AdaptUtils.IsInt(dataValue)
                                              ? $"{row[tokenStr[0]]}.0M"
                                              : AdaptUtils.IsNumeric(dataValue) ? $"{row[tokenStr[0]]}M" : dataValue
                                      });
                    }
                    else if (detailPropList.Any(sp => sp.Name == tokenStr[0]))
                    {
                        // A property of the detail item type becomes an indexed member path: Qty
                        // with detailName Details and index 3 gives dto.Details[3].Qty.
                        newFormula.Add(
                              new StringParser.Token
                              {
                                  ID = tokens[i].ID,
                                  Index = tokens[i].Index,
                                  Text = $"dto.{detailName}[{detailIndex}].{tokenStr[0]}"
                              });
                    }
                    else
                    {
                        // Identifiers that match none of the cases above pass through unchanged.
                        newFormula.Add(tokens[i]);
                    }
                }
                else if (tokens[i].ID == StringParser.TokenId.RealLiteral ||
                         tokens[i].ID == StringParser.TokenId.SingleRealLiteral ||
                         tokens[i].ID == StringParser.TokenId.DecimalRealLiteral)
                {
                    // The M suffix makes the literal a C# decimal, so 1.5 becomes 1.5M.
                    newFormula.Add(new StringParser.Token
                    {
                        ID = tokens[i].ID,
                        Index = tokens[i].Index,
                        Text = $@"{tokens[i].Text}M"
                    });
                }
                else if (tokens[i].ID == StringParser.TokenId.StringLiteral)
                {
                    // Formula strings use single quotes. The JK group captures everything between
                    // the outer quotes, so 'abc' is re-emitted as "abc".
                    var regex =
                         new Regex(@"^'(?<JK>.*)'$");
                    var formulaText = regex.Matches(tokens[i].Text);
                    // The pattern is anchored at both ends, so it yields at most one match; text
                    // not wrapped in single quotes is kept as is.
                    if (formulaText.Count == 1)
                    {
                        newFormula.Add(
                              new StringParser.Token
                              {
                                  ID = tokens[i].ID,
                                  Index = tokens[i].Index,
                                  Text = $@"""{formulaText[0].Groups["JK"]}"""
                              });
                    }
                    else
                        newFormula.Add(tokens[i]);
                }
                else if (tokens[i].ID == StringParser.TokenId.IntegerLiteral)
                {
                    // An integer becomes decimal only when an arithmetic operator sits directly
                    // before or after it. So 7/2 becomes 7.0M/2.0M, giving decimal division under
                    // C# rules, while an integer used elsewhere, such as between commas, stays an
                    // int.
                    var nextOrPrevIsOperation = false;
                    // Inner tokens check both neighbours, the first token only its successor and
                    // the last token only its predecessor. A formula made of a single integer
                    // token is left as is.
                    if (i > 0 && i < tokens.Count - 1)
                    {
                        if (AdaptUtils.IsMathOperator(tokens[i - 1].ID) || AdaptUtils.IsMathOperator(tokens[i + 1].ID))
                        {
                            nextOrPrevIsOperation = true;
                        }
                    }
                    else if (i == 0)
                    {
                        if (tokens.Count > 1 && AdaptUtils.IsMathOperator(tokens[i + 1].ID))
                        {
                            nextOrPrevIsOperation = true;
                        }
                    }
                    else if (i == tokens.Count - 1)
                    {
                        if (AdaptUtils.IsMathOperator(tokens[i - 1].ID))
                        {
                            nextOrPrevIsOperation = true;
                        }
                    }

                    // The text goes through IsInt, then IsNumeric, so 3 becomes 3.0M; text
                    // matching neither check is kept as it is.
                    if (nextOrPrevIsOperation)
                    {
                        var text = tokens[i].Text;
                        newFormula.Add(
                              new StringParser.Token
                              {
                                  ID = tokens[i].ID,
                                  Index = tokens[i].Index,
                                  Text = AdaptUtils.IsInt(text) ? $"{text}.0M" : AdaptUtils.IsNumeric(text) ? $"{text}M" : text
                              });
                    }
                    else
                        newFormula.Add(tokens[i]);
                }
                else
                {
                    newFormula.Add(tokens[i]);
                }
            }
            // Only each token's Text is used: the texts are joined with no separator, and the
            // copied Index values play no part in the result.
            return string.Join("", newFormula.Select(t => t.Text));
        }
    }
}
