using System;
using System.Collections.Generic;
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
    /// (Eap_IndustrySubjectClass, Eap_IndustrySubject; a class or subject is known by its code).
    /// </summary>
    public class IndustryTypeService : IIndustryType
    {
        /// <summary>The industry of the code (not disabled), with its chart of accounts; none: null.</summary>
        public IndustryTypeDTO GetIndustryTypeByCode(string code)
        {
            return GetIndustryTypeList().FirstOrDefault(t => t.Code == code);
        }

        /// <summary>The industries that are not disabled, in their order, each with its chart of accounts (the id of an industry is its code's number).</summary>
        public IList<IndustryTypeDTO> GetIndustryTypeList()
        {
            List<IndustryTypeDTO> list = new List<IndustryTypeDTO>();
            foreach (DataRow dr in DBSessionFactory.getDBSession("CALVERIXCenter").findDataTable("select Code,StepLength,IndexOrder,Description from Eap_IndustryType where ifnull(Disabled,0)=0 order by IndexOrder,Code").Rows)
            {
                IndustryTypeDTO dto = GetIndustryTypeWithSubject(Convert.ToString(dr["Code"]));
                int id;
                dto.ID = int.TryParse(dto.Code, out id) ? id : 0;
                dto.StepLength = Convert.ToString(dr["StepLength"]);
                dto.IndexOrder = dr.IsNull("IndexOrder") ? 0 : Convert.ToInt32(dr["IndexOrder"]);
                dto.Description = Convert.ToString(dr["Description"]);
                list.Add(dto);
            }
            return list;
        }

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
                        .Select(c => new SubjectClassDTO { ID = Convert.ToString(c["Code"]), Code = Convert.ToString(c["Code"]), Name = Convert.ToString(c["Name"]),
                            Subject = subjects.Rows.Cast<DataRow>().Where(s => Convert.ToString(s["ClassCode"]) == Convert.ToString(c["Code"]))
                                .Select(s => new SubjectDTO { ID = Convert.ToString(s["Code"]), Code = Convert.ToString(s["Code"]), Name = Convert.ToString(s["Name"]) }).ToList() }).ToList()
                };
            }
            finally
            {
                session.close();
            }
        }
    }
}
