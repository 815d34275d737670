/*
 * Checks the print log, print setting and print directory BEs on a fresh data folder per instance.
 * Logs are saved and deleted by voucher id, settings are loaded by name with their columns mapped
 * onto the DTO, and directories are filtered by solution type or by name.
 */
using System;
using System.IO;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Print.BE;
using Ufida.T.EAP.Print.DTO;
using Xunit;

namespace Ufida.T.Tests.Platform
{
    /// <summary>
    /// It sets no user or service, so it needs no Dispose.
    /// </summary>
    public class PrintPersistenceTests
    {
        public PrintPersistenceTests()
        {
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "tplus-009-" + Guid.NewGuid().ToString("N")));
        }

        private static long Count(string sql)
        {
            // The query result is converted to long, so callers get one type whatever findValue
            // returns.
            return Convert.ToInt64(DBSessionFactory.getDBSession().findValue(sql));
        }

        // J020: 打印日志 (DTOPersister.SaveDto) 按凭证保存和删除
        [Fact]
        public void PrintLogIsSavedAndDeletedByVoucher()
        {
            PrintLogBE be = new PrintLogBE();
            // The apostrophe in the voucher id checks quoting; the query below doubles it as
            // 'O''1' to match.
            be.Save(new PrintLogDTO { VoucherId = "O'1" });
            be.Save(new PrintLogDTO { VoucherId = "2" });
            Assert.Equal(1, Count("select count(*) from eap_printLog where voucherId='O''1'"));
            // Two distinct ids show each Save inserts a new row with its own id.
            Assert.Equal(2, Count("select count(distinct id) from eap_printLog"));
            // Delete by voucher id removes that voucher's row and leaves the other: 1 row remains.
            be.Delete("O'1");
            Assert.Equal(0, Count("select count(*) from eap_printLog where voucherId='O''1'"));
            Assert.Equal(1, Count("select count(*) from eap_printLog"));
        }

        // J019: 打印方案按名称查出 (NewDTOPersister.SearchTable，OQL PrintSettingDTO.name)
        [Fact]
        public void PrintSettingIsFoundByName()
        {
            // The name 'A''s' is stored as A's; the columns PrintAllPage 0 and PrintSeparator 1
            // are expected as false and true.
            DBSessionFactory.getDBSession().executeNonQuery("insert into eap_printsetting (id, name, PrintAllPage, PrintPageRange, PageCopies, PageVouchers, PrintSeparator, CopiesSpacing, Collated, DynPropertyString) values (7, 'A''s', 0, '1-3', 2, 1, 1, 5, 0, 'x'), (8, 'B', 1, '', 1, 1, 0, 0, 1, '')");
            PrintSettingDTO dto = new PrintSettingBE().GetPintSetingDTOByName("A's");
            Assert.Equal(7L, Convert.ToInt64(dto.ID));
            Assert.False(dto.PrintAllPage);
            Assert.Equal("1-3", dto.PrintPageRange);
            Assert.Equal(2, dto.PageCopies);
            Assert.True(dto.PrintSeparator);
            Assert.Equal(5, dto.CopiesSpacing);
            // An unknown name returns a DTO whose ID is null, not a null DTO.
            Assert.Null(new PrintSettingBE().GetPintSetingDTOByName("C").ID);
        }

        // J019: 按方案类型取目录：0 报表打印 (SolutionType 为空)，1 条码
        [Fact]
        public void PrintDirsAreSplitBySolutionType()
        {
            DBSessionFactory.getDBSession().executeNonQuery("insert into eap_printdir (id, name, SolutionType) values (1, 'Sale', null), (2, 'Label', 1), (3, 'Stock', null)");
            // Type 0 matches rows whose SolutionType is null: Sale and Stock, 2 rows.
            Assert.Equal(2, new PrintDirBE().GetDirs(0).Count);
            Assert.Equal("Label", new PrintDirBE().GetDirs(1).Rows[0]["name"]);
            // Without an argument all 3 directories come back; with a string the lookup is by
            // name, so Stock gives id 3.
            Assert.Equal(3, new PrintDirBE().GetDirs().Count);
            Assert.Equal(3L, Convert.ToInt64(new PrintDirBE().GetDirs("Stock").Rows[0]["id"]));
        }
    }
}
