/*
 * Voucher message rules: create, find, delete and receivers come from MessageRuleService with this
 * class's receiver code. It adds OQL list queries, a code-uniqueness check, raw SQL reads against
 * the current account, the associate-receiver lookup and a print-template filter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Logging;
using Ufida.T.SM.MessageCenter.DTO;
using Ufida.T.SM.MessageCenter.Interface;

namespace Ufida.T.SM.MessageCenter.Service
{
    /// <summary>单据消息规则：规则存于 SM_VoucherMessageRule（schema/messagecenter.sql）；按单据发消息由消息中心做，这里只记日志</summary>
    public class VoucherMessageRuleService : MessageRuleService<VoucherMessageRuleDTO>, IVoucherMessageRule
    {
        private static readonly ILog log = LogManager.GetLogger("MessageCenter");

        public VoucherMessageRuleService() : base("944") { }

        public VoucherMessageRuleDTO FindByIDNoDetail(string id) { return (VoucherMessageRuleDTO)new DTOPersister().SearchByID(new VoucherMessageRuleDTO(), id); }

        /// <summary>
        /// whereOql is OQL over VoucherMessageRuleDTO; each result is cast to that type.
        /// </summary>
        public IList<VoucherMessageRuleDTO> FindList(string whereOql) { return new DTOPersister().Search(new VoucherMessageRuleDTO(), new OqlCommand(null, whereOql)).Cast<VoucherMessageRuleDTO>().ToList(); }

        /// <summary>没有规则用这个编码时为真</summary>
        public bool CheckMessageCodeOnly(string messageCode) { return !IsExist(messageCode); }

        /// <summary>所给 SQL 在当前账套上的行</summary>
        public DataTable GetDataTable(string sql) { return DBSessionFactory.getDBSession().findDataTable(sql); }

        /// <summary>消息对象可选的关联接收人：在用（SM_MessageAssociateInfo.isuse）的枚举 236 的项，名称 → ID，按项的次序（同名时后者为准）</summary>
        public Dictionary<string, string> GetAccReceiversByMsgObjId(string msgObjecId)
        {
            // Only the six listed enum IDs can appear, narrowed to associate types switched on for
            // this message object; a null ID is searched as an empty string.
            Dictionary<string, string> receivers = new Dictionary<string, string>();
            foreach (DataRow row in DBSessionFactory.getDBSession().findDataTable("select id,name from eap_enum where enumType='236' and id in('928','932','934','937','939','1512')"
                + " and id in (select associatetype from SM_MessageAssociateInfo where messageObject=@id and isuse=1) order by Position", new SqlParameter("@id", msgObjecId ?? string.Empty)).Rows)
                receivers[Convert.ToString(row["name"])] = Convert.ToString(row["id"]);
            return receivers;
        }

        /// <summary>
        /// The state appears by its enum name: code X with SendState.Pass logs "SendMessage X
        /// Pass".
        /// </summary>
        public void SendMessage(string voucherTypeCode, SendState state, Ufida.T.EAP.Domains.DTO dto) { log.Info("SendMessage " + voucherTypeCode + " " + state); }

        /// <summary>单据的打印模板中合计联模板（模板类型 3）的 id</summary>
        public IList<string> GetSumPrintTptIdList(IList<Ufida.T.EAP.Print.DTO.PrintTemplateDTO> tptList) { return tptList.Where(t => t.TemplateType == 3).Select(t => t.ID.ToString()).ToList(); }
    }
}
