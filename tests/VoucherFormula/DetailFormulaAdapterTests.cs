/*
 * Checks that DetailFormulaAdapter.FormulaTranslate turns a formula written against a voucher into
 * expression text over a DTO called dto. Voucher() builds the shared input, and each test compares
 * the exact output string. Together the tests cover header fields, fields on a line picked by
 * collection name and row index, user-defined fields, numeric literals, string quoting and values
 * taken from a DataRow.
 */
using System.Collections.Generic;
using System.Data;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Voucher.Formula;
using Xunit;

namespace Ufida.T.Tests.VoucherFormula
{
    public class DetailFormulaAdapterTests
    {
        /// <summary>
        /// Test-only header DTO; Details is the collection that the "Details" argument selects.
        /// </summary>
        public class VoucherDTO : DTO
        {
            public decimal Amount { get; set; }
            public List<LineDTO> Details { get; set; }
        }

        public class LineDTO : DTO
        {
            public decimal Quantity { get; set; }
        }

        /// <summary>
        /// Fixture: Amount 10, a single line with Quantity 3, and the user-defined field Priority
        /// set to "7", which the expected text reaches as DynamicPropertyValues[0].
        /// </summary>
        private static VoucherDTO Voucher()
        {
            VoucherDTO dto = new VoucherDTO { Amount = 10, Details = new List<LineDTO> { new LineDTO { Quantity = 3 } } };
            dto.SetDynamicFieldValue("Priority", "7");
            return dto;
        }

        [Fact]
        public void TranslatesHeaderDetailAndUserDefinedFields()
        {
            // Unprefixed Quantity is resolved to Details[0] from the collection name and row 0;
            // literals gain an M suffix (2 becomes 2.0M); the numeric text of Priority is wrapped
            // in Convert.ToDecimal.
            string text = new DetailFormulaAdapter().FormulaTranslate("voucher.Amount*2+Quantity*1.5+voucher.Priority", Voucher(), "Details", 0);
            Assert.Equal("dto.Amount*2.0M+dto.Details[0].Quantity*1.5M+Convert.ToDecimal(dto.DynamicPropertyValues[0].ToString())", text);
        }

        [Fact]
        public void IntegerArgumentStaysIntAndStringsGetDoubleQuotes()
        {
            // With no collection or row given, Round's digit count stays the integer 2, spaces are
            // dropped and 'x' becomes "x".
            string text = new DetailFormulaAdapter().FormulaTranslate("Round(voucher.Amount, 2) == 'x'", Voucher());
            Assert.Equal("Round(dto.Amount,2)==\"x\"", text);
        }

        [Fact]
        public void PlainTextUserDefinedFieldKeepsItsOperand()
        {
            VoucherDTO dto = Voucher();
            // Grade is added after Priority, so it is index 1; its text is not numeric and the
            // expected output compares it unconverted.
            dto.SetDynamicFieldValue("Grade", "abc");
            string text = new DetailFormulaAdapter().FormulaTranslate("voucher.Grade == 'abc'", dto);
            Assert.Equal("dto.DynamicPropertyValues[1]==\"abc\"", text);
        }

        [Fact]
        public void DataRowColumnsBecomeLiterals()
        {
            DataTable table = new DataTable();
            // The column name joins the collection name and the field with an underscore; Price is
            // not a DTO property, so the row's "4" is inlined as 4.0M.
            table.Columns.Add("Details_Price");
            table.Rows.Add("4");
            string text = new DetailFormulaAdapter().FormulaTranslate("Price*Quantity", Voucher(), "Details", 0, table.Rows[0]);
            Assert.Equal("4.0M*dto.Details[0].Quantity", text);
        }
    }
}
