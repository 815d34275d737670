using System.Collections.Generic;
using System.Linq;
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

        public IList<VoucherMessageRuleDTO> FindList(string whereOql) { return new DTOPersister().Search(new VoucherMessageRuleDTO(), new OqlCommand(null, whereOql)).Cast<VoucherMessageRuleDTO>().ToList(); }

        public void SendMessage(string voucherTypeCode, SendState state, Ufida.T.EAP.Domains.DTO dto) { log.Info("SendMessage " + voucherTypeCode + " " + state); }

        /// <summary>单据的打印模板中合计联模板（模板类型 3）的 id</summary>
        public IList<string> GetSumPrintTptIdList(IList<Ufida.T.EAP.Print.DTO.PrintTemplateDTO> tptList) { return tptList.Where(t => t.TemplateType == 3).Select(t => t.ID.ToString()).ToList(); }
    }
}
