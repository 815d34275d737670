/*
 * Business process for the opening wage voucher. A head is saved through the voucher entity when
 * new and through NewDTOPersister otherwise. Heads, detail pages and raw tables are read through
 * the persister or the DB session. The three check methods only log their name and answer an empty
 * string.
 */
using System;
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Logging;
using Ufida.T.WA.BE;
using Ufida.T.WA.DTO;

namespace Ufida.T.WA.BP
{
    /// <summary>期初工资 BP: the opening year-to-date figures stored and read; its checks are a plain stand-in (logged, nothing to report).</summary>
    public class InitialWageBP : BusinessVoucherBpBase<InitialWage, InitialWageHeadDTO>
    {
        /// <summary>
        /// Logs the given name at Info level and returns "", which the check methods below hand
        /// back to their callers unchanged.
        /// </summary>
        private static string StandIn(string name)
        {
            LogManager.GetLogger(typeof(InitialWageBP)).Info("stand-in: " + name);
            return "";
        }

        public void Save(InitialWageHeadDTO dto)
        {
            // Only DTOStatus.New goes through Be.Create; every other status goes to
            // SaveMultilayer. UpdateForImportExport uses the same branch.
            if (dto.DTOStatus == DTOStatus.New) Be.Create(dto); else new NewDTOPersister().SaveMultilayer(dto);
        }

        public InitialWageHeadDTO FindByIdWithOutDetail(object id) { return (InitialWageHeadDTO)new NewDTOPersister().SearchByID(new InitialWageHeadDTO(), id); }

        public void UpdateForImportExport(InitialWageHeadDTO dto) { Save(dto); }

        public UFTable FindDetailTable(string sql) { return DBSessionFactory.getDBSession().findTable(sql); }

        public void OADeleteDetails(InitialWageHeadDTO dto, string detailName)
        {
            // Deletes every detail row of the head, whatever its state, in one statement. The
            // table name comes from the TableAttribute of InitialWageDTO, and the head id is
            // passed as a parameter.
            DBSessionFactory.getDBSession().executeNonQuery("delete from " + TableAttribute.Of(typeof(InitialWageDTO)) + " where idInitialWageHeadDTO=@id", new System.Data.SqlClient.SqlParameter("@id", dto.ID));
        }

        public UFTable GetInitialWage(int currentIdex, int pazeSize, string whereSql, string selectField, string aggregateFields, out int totalCount, out int totalPage)
        {
            // The caller's page number is passed one lower, so page 1 reaches SearchTablePage as
            // 0. An empty selectField reads all columns with "*".
            return new NewDTOPersister().SearchTablePage(out totalCount, out totalPage, currentIdex - 1, pazeSize, new InitialWageDTO(), new OqlCommand(null, whereSql) { OPathStr = string.IsNullOrEmpty(selectField) ? "*" : selectField });
        }

        /// <summary>Whether a payroll voucher is stored already.</summary>
        public bool ExistBackVoucher() { return Convert.ToInt32(DBSessionFactory.getDBSession().findValue("select count(*) from WA_WagesSettleVoucher")) > 0; }

        /// <summary>
        /// Each of these three logs its name and returns "", so a caller gets no message back.
        /// </summary>
        public string GetAuthInitialWage() { return StandIn("GetAuthInitialWage"); }

        public string CheckData() { return StandIn("CheckData"); }

        public string CheckSavePre(List<InitialWageDTO> dto) { return StandIn("CheckSavePre"); }
    }
}
