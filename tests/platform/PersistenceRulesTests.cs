using System;
using System.Data.Common;
using System.IO;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Domains;
using Ufida.T.PBC.DTO;
using Xunit;

namespace Ufida.T.Tests.Platform
{
    /// <summary>The sessions', the persister's and the SQL stand-in's rules that the jobs' tests reach only on one side.</summary>
    public class PersistenceRulesTests : IDisposable
    {
        public PersistenceRulesTests()
        {
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "tplus-rules-" + Guid.NewGuid().ToString("N")));
            TPContext.Current.SetUser(new UserInfo { UserID = "1", DataSource = "rules" });
        }

        public void Dispose() { TPContext.Current.SetUser(null); }

        /// <summary>
        /// Each call takes a session from the factory and returns the first column of the first
        /// row.
        /// </summary>
        private static object Value(string sql) { return DBSessionFactory.getDBSession().findValue(sql); }

        /// <summary>A helper that shares its caller's session and closes it.</summary>
        private static void Helper(DBSession shared, string code)
        {
            try { shared.executeNonQuery("insert into PBC_PieceWageSettle (id, code) values (" + code.Length + ", '" + code + "')"); }
            finally { shared.close(); }
        }

        [Fact]
        public void AHelperClosingTheSessionLeavesItsCallersTransactionTheCallerClosingRollsItBack()
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.beginTransaction();
            Helper(session, "A");
            Helper(session, "BB");
            // Both helpers have closed the session by now, yet the commit still writes both rows:
            // 2.
            session.commit();
            Assert.Equal(2L, Value("select count(*) from PBC_PieceWageSettle"));
            // the method that began it closes it uncommitted: rolled back, and the data source is free again
            session.beginTransaction();
            session.executeNonQuery("delete from PBC_PieceWageSettle");
            // Closing after beginTransaction without commit undoes the delete.
            session.close();
            // A fresh session can still write, and its update touches both rows, which shows the
            // delete was rolled back.
            DBSessionFactory.getDBSession().executeNonQuery("update PBC_PieceWageSettle set name='x'");
            Assert.Equal(2L, Value("select count(*) from PBC_PieceWageSettle where name='x'"));
        }

        [Fact]
        public void AChangeWritesTheColumnsSetOrChangedOnly()
        {
            DBSessionFactory.getDBSession().executeNonQuery("insert into PBC_PieceWageSettle (id, code, VoucherTypeCode, Auditor, WagesYear) values (1, 'A', 'WL10', 'demo', 2026)");
            // Only ID and Code are set, so the update should write code alone.
            PieceWageSettleDTO dto = new PieceWageSettleDTO { ID = 1, Code = "B" };
            new NewDTOPersister().Update(dto);
            // The columns are joined with SQLite's || operator; VoucherTypeCode, Auditor and
            // WagesYear keep their seeded values, and only code becomes B.
            Assert.Equal("B WL10 demo 2026", Value("select code || ' ' || VoucherTypeCode || ' ' || Auditor || ' ' || WagesYear from PBC_PieceWageSettle"));
            // a value set back to null through SetFieldValue is a change too
            dto.SetFieldValue("Auditor", null);
            new NewDTOPersister().Update(dto);
            Assert.Equal(DBNull.Value, Value("select Auditor from PBC_PieceWageSettle"));
        }

        [Fact]
        public void TheStandInKeepsTempTablesToTheConnectionAndRefusesAStoredProcedure()
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.beginTransaction();
            // T-SQL temp-table syntax inside the transaction; the nested top 1 query picks A first
            // by code, and the outer query returns A.
            session.executeNonQuery("create table #codes (code nvarchar(10)); insert into #codes values ('A'), ('B')");
            Assert.Equal("A", session.findValue("select top 1 code from #codes where code in (select top 1 code from #codes order by code) order by code"));
            session.commit();
            // After commit, no table named codes exists in sqlite_master.
            Assert.Equal(0L, Value("select count(*) from sqlite_master where name='codes'"));
            // The same session is reused after commit; exec of a stored procedure throws a
            // DbException whose message names the procedure without brackets or schema.
            DbException refused = Assert.ThrowsAny<DbException>(() => session.executeNonQuery("exec [dbo].[PR_SP_ReplacePartner] 1, 2"));
            Assert.Contains("no stored procedure: PR_SP_ReplacePartner", refused.Message);
        }
    }
}
