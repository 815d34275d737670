/*
 * Checks that report tables on a wizard-made account keep what the form report business classes
 * write. The test makes and signs in to account 71 in a fresh temporary data folder, then opens a
 * session on the data source name that MakeAccount returns. It reads the formula, size and
 * parameter results back through that session with raw SQL, so each write is checked against the
 * table and not only against its return value.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.FormReport.BE;
using Ufida.T.EAP.FormReport.DTO;
using Ufida.T.Tests.Platform;
using Xunit;

namespace Ufida.T.Tests.EapFormReport
{
    public class WizardReportTablesTests
    {
        [Fact] // J006 J163: keywords, a report's formula values and the account's parameters are kept on a wizard-made account; J160 J162: 002's template and report sizes too
        public void On_a_wizard_account_keywords_formula_values_and_parameters_are_kept()
        {
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "formreport-wizard-" + Guid.NewGuid().ToString("N")));
            string ds = Wizard.MakeAccount(71, "a71", "pw71", "GL");
            Wizard.SignIn(71, "a71", "pw71");
            DBSession db = DBSessionFactory.getDBSession(ds);
            Assert.True(new ReportKeyWords().Create(new ReportKeyWordsDTO { KeyName = "KeyYear", KeyText = "年", KeyType = "1", SubSysId = "GL" }));
            // Update takes the old key name as its second argument, so KeyYear is renamed to
            // KeyYear2 with its new text; Single on the next line would throw on zero or two GL
            // keywords.
            Assert.True(new ReportKeyWords().Update(new ReportKeyWordsDTO { KeyName = "KeyYear2", KeyText = "年度", KeyType = "1", SubSysId = "GL" }, "KeyYear"));
            Assert.Equal("KeyYear2 年度", new ReportKeyWords().GetReportKeyWordsBySysID("GL").Select(k => k.KeyName + " " + k.KeyText).Single());
            Assert.True(new ReportKeyWords().Delete("KeyYear2"));
            Assert.Empty(new ReportKeyWords().GetAllReportKeyWords());
            // a report's formula values, written then overwritten
            string id = Guid.NewGuid().ToString();
            Assert.True(new ReportFormulaValue().UpdateFormulaValue(id, "T1", "<f/>", 0) && new ReportFormulaValue().UpdateFormulaValue(id, "T1", "<g/>", 0));
            // Both writes share report, template and sheet, and group_concat over all the report's
            // rows yields only the second value, so the second write replaced the first rather
            // than adding a row.
            Assert.Equal("<g/>", db.findValue("select group_concat(ReportFormulaValue) from EAP_ReportFormulaValue where ReportID=@id", new SqlParameter("@id", id)));
            // a template's and that report's sheet resized, the new size committed
            db.executeNonQuery("insert into EAP_ReportTemplateModel(TemplateID,Sheet,Rows,Cols) values('T1',0,1,1);insert into EAP_ReportData(ReportID,TemplateId,Sheet,Rows,Cols) values(@id,'T1',0,1,1)", new SqlParameter("@id", id));
            Assert.True(new ReportTemplateEntity().UpdateSize("T1", 5, 9, 0) && new ReportEntity().UpdateSize(id, 5, 9, 0));
            // UpdateSize is called as (id, 5, 9, 0) and both tables read back Rows 9 and Cols 5,
            // so the third argument lands in Rows and the second in Cols.
            Assert.Equal("9 5,9 5", db.findValue("select group_concat(Rows || ' ' || Cols) from (select Rows, Cols from EAP_ReportTemplateModel union all select Rows, Cols from EAP_ReportData)"));
            // the account's parameter retitled by 002 (J006) and 046 (J163)
            db.executeNonQuery("insert into EAP_ReportParameterDefine(ParamterName,ParameterText,ParameterType) values ('Year','年','1')");
            Assert.True(new ReportParameterDefine().Update(new ReportParameterDefineDTO { ParamterName = "Year", ParameterText = "年度", ParameterType = "1" }));
            // A second ReportParameterDefine class from another namespace updates the same row;
            // reading 会计年度 back shows the later update wins on the one table.
            Assert.True(new Ufida.T.TUFO.FormReport.BE.ReportParameterDefine().Update(new Ufida.T.TUFO.FormReport.DTO.ReportParameterDefineDTO { ParamterName = "Year", ParameterText = "会计年度", ParameterType = "1" }));
            Assert.Equal("会计年度", db.findValue("select ParameterText from EAP_ReportParameterDefine"));
        }
    }
}
