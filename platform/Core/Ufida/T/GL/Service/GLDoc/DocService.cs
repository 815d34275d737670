/*
 * Create first counts vouchers with the same key and throws on a match, before anything is
 * written. It then marks the whole tree new and hands it to DTOPersister.SaveMultilayer in one
 * call, so any incoming IDs are discarded.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.GL.DTO.GLDoc;
using Ufida.T.GL.Interface.GLDoc;

namespace Ufida.T.GL.Service.GLDoc
{
    /// <summary>凭证(GL_Doc)：按条件查询，带分录(GL_Entry)；新增凭证连同分录、分录的辅助项、现金流量，ID由本库给出；类别、年度、期间下已有其编号的凭证不新增</summary>
    public class DocService : IDocService
    {
        public IList FindList(string selectFields, string where)
        {
            // The select fields and where text go straight into an OqlCommand over DocDTO.
            return new DTOPersister().Search(new DocDTO(), new OqlCommand(selectFields, where));
        }

        public void Create(DocDTO dto)
        {
            // A code such as 0042 is refused only when the same type, year and period already have
            // it; the same code in another period is accepted.
            if (Convert.ToInt32(DBSessionFactory.getDBSession().findValue("select count(*) from GL_Doc where iddoctype=@type and accountingyear=@year and accountingperiod=@period and code=@code",
                new SqlParameter("@type", dto.IddocType), new SqlParameter("@year", dto.AccountingYear), new SqlParameter("@period", dto.AccountingPeriod), new SqlParameter("@code", dto.Code))) > 0)
                throw new BusinessException("凭证编号" + dto.Code + "已存在");
            // Each level is reset so that SaveMultilayer inserts every row and the database gives
            // out new IDs.
            ToNew(dto);
            foreach (EntryDTO entry in dto.Entrys)
            {
                ToNew(entry);
                foreach (AuxiliaryInfoDTO aux in entry.AuxInfos)
                    ToNew(aux);
            }
            foreach (CashFlowInfoDTO cashFlow in dto.CashFlowInfos)
                ToNew(cashFlow);
            new DTOPersister().SaveMultilayer(dto);
        }

        /// <summary>
        /// Only ID and DTOStatus change. Parent links, codes and all other values on the DTO are
        /// kept.
        /// </summary>
        private static void ToNew(Ufida.T.EAP.Domains.DTO dto)
        {
            dto.ID = null;
            dto.DTOStatus = DTOStatus.New;
        }
    }
}
