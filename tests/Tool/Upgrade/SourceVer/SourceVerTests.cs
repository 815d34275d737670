/*
 * Tests the source-version upgrade helpers on Common without a reachable database. `reset` fills
 * Common's static connection, catalog, source-type and version fields, so each test calls it
 * first: that state is shared and a field left by another test would change the result. The tests
 * then assert one of two things. Some show how far a step gets before it touches the server. The
 * others show which answers come with no server at all.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Ufida.T.Tool.Upgrade.SourceVer.Service;
using Xunit;

namespace Ufida.T.Tests.Tool.Upgrade.SourceVer
{
    // 没有 SQL Server：连接均为未打开的 SqlConnection，作业止于第一次访问数据库
    public class SourceVerTests
    {
        /// <summary>
        /// Puts lastVer into LastVer and currentVer into both the data and system current versions;
        /// a test passes the higher number as lastVer when it wants the upgrade path, e.g. 8.60
        /// over 8.52.
        /// </summary>
        private static void reset(string lastVer, string currentVer)
        {
            Common.DataDbConnection = new SqlConnection();
            Common.SystemDbConnection = new SqlConnection();
            Common.DataDbInitialCatalog = "UFDATA_001_2024";
            Common.BakDataDbInitialCatalog = "UFDATA_001_2024_bak";
            Common.SystemDbInitialCatalog = "UFSystem";
            Common.BakSystemDbInitialCatalog = "UFSystem_bak";
            Common.SourceType = "T6";
            Common.LastVer = lastVer;
            Common.CurrentDataVer = Common.CurrentSysVer = currentVer;
        }

        // J158: 先报告磁盘空间检查（52%），磁盘空间对话框查询服务器时停止
        [Fact]
        public void BackupStopsAtTheDiskSpaceCheck()
        {
            reset("8.60", "8.52");
            List<int> progress = new List<int>();
            // The callback keeps every reported value, so a list holding only 52 shows that no
            // other progress step was reported before the exception.
            Assert.ThrowsAny<Exception>(() => Common.BackupData(p => progress.Add(p.ProgessValue), new ProgressInfo()));
            Assert.Equal(new[] { 52 }, progress);
        }

        // J159: 已是新版本：不查库，备份库名即原库名
        [Fact]
        public void NoUpgradeNeededKeepsTheLiveDatabase()
        {
            reset("8.52", "8.60");
            // With both connections nulled, the asserts below show that the no-upgrade answers and
            // the reset catalog names come without using any connection.
            Common.DataDbConnection = Common.SystemDbConnection = null;
            Assert.False(Common.BakDataExist());
            Assert.False(Common.BakSysDataExist());
            Assert.Equal("UFDATA_001_2024", Common.BakDataDbInitialCatalog);
            Assert.Equal("UFSystem", Common.BakSystemDbInitialCatalog);
        }

        // J159: 版本按各段数字比较：10.0 比 9.0 新，需要升级，要查备份库
        [Fact]
        public void ATwoDigitMajorVersionNeedsTheUpgrade()
        {
            reset("10.0", "9.0");
            // The InvalidOperationException comes from the unopened SqlConnection, which shows
            // that the check went to the database; an ordinal string comparison would rank "10.0"
            // below "9.0" and skip it.
            Assert.Throws<InvalidOperationException>(() => Common.BakSysDataExist());
            Assert.Throws<InvalidOperationException>(() => Common.BakDataExist());
        }

        // J159: 需要升级时查备份库、写版本号都要连接服务器
        [Fact]
        public void BackupCheckAndVersionStampNeedTheServer()
        {
            reset("8.60", "8.52");
            Assert.Throws<InvalidOperationException>(() => Common.BakDataExist());
            Assert.Throws<InvalidOperationException>(() => Common.SetNewVer("8.60"));
        }
    }
}
