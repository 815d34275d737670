using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.SM.IndustryType.DTO;
using Ufida.T.SM.IndustryType.Interface;

namespace Ufida.T.SM.IndustryType.Service
{
    /// <summary>
    /// 行业类型（plainest form）: the industries of Eap_IndustryType in CALVERIXCenter, with their preset chart of accounts
    /// (Eap_IndustrySubjectClass, Eap_IndustrySubject). The other members stand in (logged, empty).
    /// </summary>
    public class IndustryTypeService : IIndustryType
    {
        public dynamic GetIndustryTypeByCode(params object[] args) { return null; }

        public dynamic GetIndustryTypeList(params object[] args) { return null; }

        public IndustryTypeDTO GetIndustryTypeWithSubject(string code)
        {
            DBSession session = DBSessionFactory.getUserCtrlTranSession("CALVERIXCenter");
            try
            {
                SqlParameter p = new SqlParameter("@code", code);
                DataTable type = session.findDataTable("select Code,Name from Eap_IndustryType where Code=@code", p);
                if (type.Rows.Count == 0)
                {
                    return null;
                }
                DataTable subjects = session.findDataTable("select ClassCode,Code,Name from Eap_IndustrySubject where IDIndustryType=@code", new SqlParameter("@code", code));
                return new IndustryTypeDTO
                {
                    Code = code, Name = Convert.ToString(type.Rows[0]["Name"]),
                    SubjectClass = session.findDataTable("select Code,Name from Eap_IndustrySubjectClass where IDIndustryType=@code", new SqlParameter("@code", code)).Rows.Cast<DataRow>()
                        .Select(c => new SubjectClassDTO { Code = Convert.ToString(c["Code"]), Name = Convert.ToString(c["Name"]),
                            Subject = subjects.Rows.Cast<DataRow>().Where(s => Convert.ToString(s["ClassCode"]) == Convert.ToString(c["Code"]))
                                .Select(s => new SubjectDTO { Code = Convert.ToString(s["Code"]), Name = Convert.ToString(s["Name"]) }).ToList() }).ToList()
                };
            }
            finally
            {
                session.close();
            }
        }
    }
}
