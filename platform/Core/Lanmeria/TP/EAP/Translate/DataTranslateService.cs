/*
 * Replaces the stored translation process for a code. The old rules and process row for that code
 * are deleted, and a new process row is inserted with the rule count. Its id is read back into
 * processInfo.ID, and each rule is inserted under that id. The deletes must remove the rules
 * first, because the rule delete finds its rows through the process rows that the second delete
 * removes.
 */
using System.Data.SqlClient;
using Lanmeria.TP.EAP.Translate.DTO;
using Lanmeria.TP.EAP.Translate.Interface;
using Ufida.T.EAP.Dal;

namespace Lanmeria.TP.EAP.Translate
{
    /// <summary>Keeps a translation process (one row of EAP_TranslateProcess per code, with its rule count) and its rules (EAP_TranslateRule, in their order), and gives it its ID.</summary>
    public class DataTranslateService : IDataTranslateService
    {
        public void SaveProcessInfo(ProcessInfo processInfo)
        {
            DBSession db = DBSessionFactory.getDBSession();
            SqlParameter code = new SqlParameter("@code", processInfo.Code);
            db.executeNonQuery("delete from EAP_TranslateRule where IdprocessInfo in (select id from EAP_TranslateProcess where Code=@code)", code);
            db.executeNonQuery("delete from EAP_TranslateProcess where Code=@code", new SqlParameter("@code", processInfo.Code));
            db.executeNonQuery("insert into EAP_TranslateProcess(Code,Name,SourceVoucher,TargetVoucher,RuleCount) values(@code,@name,@src,@tar,@n)", new SqlParameter("@code", processInfo.Code),
                new SqlParameter("@name", processInfo.Name), new SqlParameter("@src", processInfo.SourceVoucher), new SqlParameter("@tar", processInfo.TargetVoucher), new SqlParameter("@n", processInfo.TranslateRuleList.Count));
            // Read by code after the insert, since the earlier delete leaves only the new row for
            // this code.
            processInfo.ID = db.findValue("select id from EAP_TranslateProcess where Code=@code", new SqlParameter("@code", processInfo.Code));
            // Rules are inserted in list order under processInfo.ID, not under the rule's own
            // IdprocessInfo. Null strings become DBNull so those columns store NULL, while the
            // integer parts and the rule type are passed as they are.
            foreach (TranslateRuleInfo rule in processInfo.TranslateRuleList)
                db.executeNonQuery("insert into EAP_TranslateRule(IdprocessInfo,Code,Source,SourceField,SourcePart,Target,TargetField,TargetFieldType,TargetPart,TranslateRuleType,Expression) values(@process,@code,@source,@sourceField,@sourcePart,@target,@targetField,@targetFieldType,@targetPart,@type,@expression)",
                    new SqlParameter("@process", processInfo.ID), new SqlParameter("@code", (object)rule.Code ?? System.DBNull.Value), new SqlParameter("@source", (object)rule.Source ?? System.DBNull.Value),
                    new SqlParameter("@sourceField", (object)rule.SourceField ?? System.DBNull.Value), new SqlParameter("@sourcePart", rule.SourcePart), new SqlParameter("@target", (object)rule.Target ?? System.DBNull.Value),
                    new SqlParameter("@targetField", (object)rule.TargetField ?? System.DBNull.Value), new SqlParameter("@targetFieldType", (object)rule.TargetFieldType ?? System.DBNull.Value),
                    new SqlParameter("@targetPart", rule.TargetPart), new SqlParameter("@type", rule.TranslateRuleType), new SqlParameter("@expression", (object)rule.Expression ?? System.DBNull.Value));
        }
    }
}
