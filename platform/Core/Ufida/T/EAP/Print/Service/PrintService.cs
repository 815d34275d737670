/*
 * Reads print templates from eap_printtemplate. GetSelectTemplateList collects the templates of
 * every print directory whose name equals the voucher name, ordered by id.
 * GetDefaultTemplateByName takes the first of that list, so the lowest id is the default, or null
 * when there is none.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Print.DTO;
using Ufida.T.EAP.Print.Interface;

namespace Ufida.T.EAP.Print.Service
{
    /// <summary>
    /// 打印模板：账套库 eap_printtemplate（schema/print.sql），单据的模板在以单据名命名的打印目录（eap_printdir）下，按 id 排列，
    /// 第一个是单据的默认模板。按模板名取模板（目录打印）与服务的替身答得一样（空）。
    /// </summary>
    public class PrintService : IPrintService
    {
        /// <summary>
        /// Only voucherName filters the query; templateName, userId and printClass are not used. A
        /// null voucher name is bound as an empty string.
        /// </summary>
        public IList<PrintTemplateDTO> GetSelectTemplateList(string voucherName, string templateName, string userId, string printClass)
        {
            DTOPersister persister = new DTOPersister();
            PrintTemplateDTO sample = new PrintTemplateDTO();
            return persister.ToDTOs(DBSessionFactory.getDBSession().findDataTable("select * from eap_printtemplate where IdPrintDir in (select id from eap_printdir where name=@name) order by id",
                new SqlParameter("@name", voucherName ?? "")), sample, 0, new OqlCommand()).Cast<PrintTemplateDTO>().ToList();
        }

        /// <summary>
        /// FirstOrDefault gives null for a voucher with no template directory or an empty one.
        /// </summary>
        public PrintTemplateDTO GetDefaultTemplateByName(string voucherName) { return GetSelectTemplateList(voucherName, string.Empty, string.Empty, "voucher").FirstOrDefault(); }

        /// <summary>
        /// Returns null for any arguments.
        /// </summary>
        public dynamic GetTemplateByTemplateName(params object[] args) { return null; }
    }
}
