/*
 * Scans formula text left to right in one pass and returns tokens with their kind, start offset
 * and exact text. Build tries whitespace, identifiers, numbers, quoted literals and finally
 * operators, in that order. The Operators and OperatorIds tables are matched by position, so they
 * must keep the same order and length.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Ufida.T.EAP.Voucher.Formula.StringToLambda.Core.StringParser
{
    /// <summary>
    /// Splits formula text into tokens: identifiers (dotted paths such as voucher.Amount are one
    /// token), number, string and character literals, and operators. Whitespace is dropped.
    /// </summary>
    public class StringParser
    {
        public enum TokenId
        {
            Identifier, IntegerLiteral, RealLiteral, SingleRealLiteral, DecimalRealLiteral, StringLiteral, CharLiteral,
            Plus, Minus, Asterisk, Slash, Percent, OpenParen, CloseParen, OpenBracket, CloseBracket, Comma, Dot,
            Question, Colon, Exclamation, ExclamationEqual, Equal, DoubleEqual, LessThan, LessThanEqual, GreaterThan,
            GreaterThanEqual, Amphersand, DoubleAmphersand, Bar, DoubleBar, Unknown
        }

        public class Token
        {
            public TokenId ID { get; set; }
            public int Index { get; set; }
            public string Text { get; set; }

            public override string ToString() { return Text; }
        }

        public static class SymbolParser
        {
            /// <summary>
            /// Two-character operators come first, so the first match is the longest: &lt;= is
            /// found before &lt;.
            /// </summary>
            private static readonly string[] Operators =
            {
                "==", "!=", "<=", ">=", "&&", "||", "+", "-", "*", "/", "%", "(", ")", "[", "]", ",", ".", "?", ":", "!",
                "=", "<", ">", "&", "|"
            };

            private static readonly TokenId[] OperatorIds =
            {
                TokenId.DoubleEqual, TokenId.ExclamationEqual, TokenId.LessThanEqual, TokenId.GreaterThanEqual,
                TokenId.DoubleAmphersand, TokenId.DoubleBar, TokenId.Plus, TokenId.Minus, TokenId.Asterisk, TokenId.Slash,
                TokenId.Percent, TokenId.OpenParen, TokenId.CloseParen, TokenId.OpenBracket, TokenId.CloseBracket,
                TokenId.Comma, TokenId.Dot, TokenId.Question, TokenId.Colon, TokenId.Exclamation, TokenId.Equal,
                TokenId.LessThan, TokenId.GreaterThan, TokenId.Amphersand, TokenId.Bar
            };

            public static List<Token> Build(string text)
            {
                List<Token> tokens = new List<Token>();
                int i = 0;
                while (i < text.Length)
                {
                    char c = text[i];
                    int start = i;
                    if (char.IsWhiteSpace(c))
                    {
                        i++;
                        continue;
                    }
                    // An identifier may start with a letter, an underscore or @.
                    if (char.IsLetter(c) || c == '_' || c == '@')
                    {
                        // A dot followed by a letter continues the name: voucher.Amount is one identifier.
                        i++;
                        // Digits are allowed after the first character, and a dot before a digit
                        // or a space ends the name, so a.1 gives identifier a and then real
                        // literal .1.
                        while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_'
                               || (text[i] == '.' && i + 1 < text.Length && (char.IsLetter(text[i + 1]) || text[i + 1] == '_'))))
                        {
                            i++;
                        }
                        tokens.Add(new Token { ID = TokenId.Identifier, Index = start, Text = text.Substring(start, i - start) });
                    }
                    else if (char.IsDigit(c) || (c == '.' && i + 1 < text.Length && char.IsDigit(text[i + 1])))
                    {
                        TokenId id = TokenId.IntegerLiteral;
                        while (i < text.Length && char.IsDigit(text[i])) i++;
                        // A fractional part needs a digit after the dot: in 12.x, 12 stays an
                        // integer and the dot becomes a separate Dot token.
                        if (i + 1 < text.Length && text[i] == '.' && char.IsDigit(text[i + 1]))
                        {
                            id = TokenId.RealLiteral;
                            i++;
                            while (i < text.Length && char.IsDigit(text[i])) i++;
                        }
                        // A suffix sets the kind, also after an integer such as 1f: 2.5f is
                        // single, 1m decimal and 3d real; any other letter after the digits starts
                        // a new token.
                        if (i < text.Length && "fFmMdD".IndexOf(text[i]) >= 0)
                        {
                            char suffix = char.ToUpper(text[i], CultureInfo.InvariantCulture);
                            id = suffix == 'F' ? TokenId.SingleRealLiteral : suffix == 'M' ? TokenId.DecimalRealLiteral : TokenId.RealLiteral;
                            i++;
                        }
                        tokens.Add(new Token { ID = id, Index = start, Text = text.Substring(start, i - start) });
                    }
                    else if (c == '\'' || c == '"')
                    {
                        i++;
                        while (i < text.Length && text[i] != c)
                        {
                            // A backslash skips the character after it, so an escaped quote does
                            // not end the literal.
                            i += text[i] == '\\' ? 2 : 1;
                        }
                        // An unterminated literal runs to the end of the text, and the clamp also
                        // covers a trailing backslash that moved i past the end.
                        i = Math.Min(i + 1, text.Length);
                        // Both single and double quotes give StringLiteral, and Text keeps the
                        // quotes and escapes.
                        tokens.Add(new Token { ID = TokenId.StringLiteral, Index = start, Text = text.Substring(start, i - start) });
                    }
                    else
                    {
                        // Compares each operator ordinally at position i; near the end of the
                        // text, a two-character operator cannot match a single remaining
                        // character.
                        int op = Array.FindIndex(Operators, o => string.CompareOrdinal(text, i, o, 0, o.Length) == 0);
                        string opText = op < 0 ? c.ToString() : Operators[op];
                        // A character matching no operator becomes a one-character Unknown token,
                        // such as #, and scanning goes on.
                        tokens.Add(new Token { ID = op < 0 ? TokenId.Unknown : OperatorIds[op], Index = start, Text = opText });
                        i += opText.Length;
                    }
                }
                return tokens;
            }
        }
    }
}
