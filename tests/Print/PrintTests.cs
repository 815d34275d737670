/*
 * Reads a user's print settings and updates voucher print counters through PrintBusSettingBE and
 * PrintCountBE. The constructor seeds three eap_printbussetting rows for user u1 in a fresh
 * folder: two voucher settings of template t1, with ts 1 and 2, and a busreportdis setting of
 * directory Rep that has no template. Each test therefore starts from the same rows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Print.BE;
using Ufida.T.EAP.Print.DTO;
using Xunit;

namespace Ufida.T.Tests.Print
{
    /// <summary>J019: a user's print setting of a template or directory; J020: voucher print counters.</summary>
    public class PrintTests
    {
        private readonly DBSession db;

        public PrintTests()
        {
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "tplus-009b-" + Guid.NewGuid().ToString("N")));
            db = DBSessionFactory.getDBSession();
            db.executeNonQuery("insert into eap_printbussetting(id,name,ts,UserId,TemplateId,PrintDirName,PrintClass,ClientName,PageCopies) values"
                + "(1,'old','1','u1','t1','Sale','voucher','pc1',1),(2,'new','2','u1','t1','Sale','voucher','pc2',3),(3,'rep','3','u1',null,'Rep','busreportdis','pc3',1)");
        }

        [Fact]
        public void J019_the_latest_setting_of_a_template_is_read_whole()
        {
            // Of the two rows of t1, the one with ts 2 is returned, and every field of it is
            // filled, not only the name.
            PrintBusSettingDTO dto = new PrintBusSettingBE().GetPrintBusSettingbyTemplateID("u1", "t1", "voucher");
            Assert.Equal("new pc2 3", dto.Name + " " + dto.ClientName + " " + dto.PageCopies);
            // For a user with no row, a DTO still comes back, but its ID is null.
            Assert.Null(new PrintBusSettingBE().GetPrintBusSettingbyTemplateID("u2", "t1", "voucher").ID);
        }

        [Fact]
        public void By_directory_only_report_classes_read_the_printer_part()
        {
            // The Sale directory row exists, but its class is voucher, so its printer name is left
            // empty.
            Assert.Null(new PrintBusSettingBE().GetPrintBusSettingbyPrintDirName("u1", "Sale", "voucher").ClientName);
            Assert.Equal("pc3", new PrintBusSettingBE().GetPrintBusSettingbyPrintDirName("u1", "Rep", "busreportdis").ClientName);
            Assert.True(new PrintBusSettingBE().IsExistPrintBusSetting("u1", "", "Rep", "busreportdis"));
            // A null print class finds nothing, even though a Sale row exists.
            Assert.False(new PrintBusSettingBE().IsExistPrintBusSetting("u1", "", "Sale", null));
        }

        [Fact]
        public void J020_print_counts_add_up_per_voucher()
        {
            // The table is created here with PrintCount left null on both rows, and the first
            // maximum reads 0.
            db.executeNonQuery("create table SA_Voucher (id INTEGER, PrintCount INTEGER); insert into SA_Voucher(id) values (1),(2)");
            List<string> ids = new List<string> { "1", "2" };
            Assert.Equal(0, PrintCountBE.GetMaxPrintCountFromVoucherIds("SA_Voucher", ids));
            PrintCountBE.UpdatePrintCount("SA_Voucher", ids, 1);
            PrintCountBE.UpdatePrintCount("SA_Voucher", new List<string> { "2" }, 2);
            Assert.Equal(3, PrintCountBE.GetMaxPrintCountFromVoucherIds("SA_Voucher", ids));
            // Voucher 1 got 1 and voucher 2 got 1 + 2 = 3, so the maximum is 3 and the minimum is
            // 1.
            Assert.Equal(1, PrintCountBE.GetMinPrintCountFromVoucherIds("SA_Voucher", ids));
        }
    }
}
