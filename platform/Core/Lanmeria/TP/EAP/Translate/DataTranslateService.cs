using System.Data.SqlClient;
using Lanmeria.TP.EAP.Translate.DTO;
using Lanmeria.TP.EAP.Translate.Interface;
using Ufida.T.EAP.Dal;

namespace Lanmeria.TP.EAP.Translate
{
    /// <summary>Keeps a translation process (one row of EAP_TranslateProcess per code, with its rule count) and gives it its ID.</summary>
    public class DataTranslateService : IDataTranslateService
    {
        public void SaveProcessInfo(ProcessInfo processInfo)
        {
            DBSession db = DBSessionFactory.getDBSession();
            SqlParameter code = new SqlParameter("@code", processInfo.Code);
            db.executeNonQuery("delete from EAP_TranslateProcess where Code=@code", code);
            db.executeNonQuery("insert into EAP_TranslateProcess(Code,Name,SourceVoucher,TargetVoucher,RuleCount) values(@code,@name,@src,@tar,@n)", new SqlParameter("@code", processInfo.Code),
                new SqlParameter("@name", processInfo.Name), new SqlParameter("@src", processInfo.SourceVoucher), new SqlParameter("@tar", processInfo.TargetVoucher), new SqlParameter("@n", processInfo.TranslateRuleList.Count));
            processInfo.ID = db.findValue("select id from EAP_TranslateProcess where Code=@code", new SqlParameter("@code", processInfo.Code));
        }
    }
}
