/*
 * Generic storage for message rules and their receivers. MessageRuleService<T> saves the rule DTO
 * through DTOPersister and keeps receivers in SM_MessageReceivers, keyed by the rule's ID plus a
 * rule-type code each subclass passes to the base constructor. Create writes the rule then its
 * receivers, FindById reattaches them, and Delete removes both. The concrete services add only
 * their code, except the report service's parameterised FindTable.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;
using Ufida.T.SM.MessageCenter.DTO;

namespace Ufida.T.SM.MessageCenter.Service
{
    /// <summary>
    /// 消息规则（单据、预警、查询、个性）的存取：规则存于其 DTO 的表（schema/messagecenter.sql），按编码查有无（IsExist）；
    /// 卡片给的接收人（MessageReceiversDTOs）存于 SM_MessageReceivers，以 IdmessageRule 与规则类型（MessageType，枚举项）关联规则，
    /// 规则的明细（单据规则的发送时段）随规则存取；找到的规则带着它的接收人（复制时卡片从规则带出）。
    /// 新规则没有 ID（卡片给的是空串）时取一个新的 GUID（删除按钮的 CheckDeleteData 只认 GUID）；修改是先删后建，保留原 ID。
    /// </summary>
    public abstract class MessageRuleService<T> where T : Ufida.T.EAP.Domains.DTO, new()
    {
        /// <summary>
        /// Written into receivers' MessageType and matched on read and delete, which keeps
        /// receivers of different rule kinds apart.
        /// </summary>
        private readonly string ruleType;

        protected MessageRuleService(string ruleType)
        {
            this.ruleType = ruleType;
        }

        public void Create(T dto)
        {
            // Convert.ToString turns a null ID into an empty string, so null and "" both get a new
            // GUID; an existing ID is kept, which CreateBeforeDelete relies on.
            if (string.IsNullOrEmpty(Convert.ToString(dto.ID)))
                dto.ID = Guid.NewGuid().ToString();
            DTOPersister persister = new DTOPersister();
            dto.DTOStatus = DTOStatus.New;
            persister.SaveMultilayer(dto);
            // If the MessageReceiversDTOs value is null or not a receiver sequence, the empty
            // array means no receivers are written.
            foreach (MessageReceiversDTO receiver in dto.GetFieldValue("MessageReceiversDTOs") as IEnumerable<MessageReceiversDTO> ?? new MessageReceiversDTO[0])
            {
                // Each receiver is pointed at this rule's ID before insertion, so receivers
                // carried over from a copied rule attach here.
                receiver.IdmessageRule = dto.ID;
                persister.Create(receiver);
            }
        }

        public void CreateBeforeDelete(T dto)
        {
            // Delete must come first: Create only inserts, so the old receivers with this ID and
            // type would otherwise stay beside the new ones.
            Delete(dto);
            Create(dto);
        }

        public bool IsExist(string code) { return new DTOPersister().SearchByCode(new T(), code) != null; }

        public T FindById(string id)
        {
            T dto = (T)new DTOPersister().SearchByID(new T(), id);
            // Receivers are attached only when the rule is found, queried by its ID and this
            // service's rule type.
            if (dto != null)
                dto.SetFieldValue("MessageReceiversDTOs", MessageReceiversService.FindList("MessageReceiversDTO.IdmessageRule=@id and MessageReceiversDTO.MessageType=@t", new SqlParameter("@id", dto.ID), new SqlParameter("@t", ruleType)));
            return dto;
        }

        /// <summary>
        /// Writes the rule alone; receivers are left as they are, unlike Create and Delete.
        /// </summary>
        public void Update(T dto) { new DTOPersister().Update(dto); }

        public void Delete(T dto)
        {
            new DTOPersister().Delete(dto);
            DBSessionFactory.getDBSession().executeNonQuery("delete from SM_MessageReceivers where IdmessageRule=@id and MessageType=@t", new SqlParameter("@id", dto.ID), new SqlParameter("@t", ruleType));
        }

        public UFTable FindFieldPage(out int totalCount, out int totalPage, string selectedFields, string whereOql, int pageIndex, int pageSize)
        {
            // selectedFields becomes the OQL path list; DTOPersister.SearchTablePage does the
            // paging and the totals.
            return new DTOPersister().SearchTablePage(out totalCount, out totalPage, pageIndex, pageSize, new T(), new OqlCommand(null, whereOql) { OPathStr = selectedFields });
        }
    }

    /// <summary>消息规则的接收人：SM_MessageReceivers 的行，用户、人员、会员按其 ID 带出（卡片的表格以它们显示接收人）</summary>
    public class MessageReceiversService : Ufida.T.BAP.Web.Util.IMessageReceivers
    {
        public IList<MessageReceiversDTO> FindList(string where) { return FindList(where, new SqlParameter[0]); }

        /// <summary>
        /// Internal overload taking SQL parameters; the public one passes none, so its where text
        /// must carry literal values.
        /// </summary>
        internal static IList<MessageReceiversDTO> FindList(string where, params SqlParameter[] parameters)
        {
            DTOPersister persister = new DTOPersister();
            MessageReceiversDTO sample = new MessageReceiversDTO();
            // The OQL condition becomes SQL for MessageReceiversDTO, runs with the parameters, and
            // the rows map back to receiver DTOs.
            List<MessageReceiversDTO> list = persister.ToDTOs(DBSessionFactory.getDBSession().findDataTable(persister.GetSearchSql(sample, new OqlCommand(null, where)), parameters), sample, 0, new OqlCommand())
                .Cast<MessageReceiversDTO>().ToList();
            foreach (MessageReceiversDTO receiver in list)
            {
                // References are rebuilt only when their ID is present, as shells carrying that
                // ID; a null ID leaves the reference unset.
                if (receiver.IduserDTO != null) receiver.UserDTO = new Ufida.T.EAP.Privilege.DTO.UserDTO { ID = receiver.IduserDTO, Name = receiver.UserAccount };
                if (receiver.IdpersonDTO != null) receiver.PersonDTO = new Ufida.T.AA.DTO.PersonDTO { ID = receiver.IdpersonDTO };
                if (receiver.IdMember != null) receiver.MemberDTO = new Ufida.T.AA.DR.DTO.MemberDTO { ID = receiver.IdMember };
            }
            return list;
        }
    }

    /// <summary>预警消息规则：SM_WarningMessageRule</summary>
    public class WarningMessageRuleService : MessageRuleService<DTO.WarningMessageRuleDTO>, Interface.IWarningMessageRule
    {
        /// <summary>
        /// Warning rules' receiver code; each service in this file passes a different one.
        /// </summary>
        public WarningMessageRuleService() : base("946") { }
    }

    /// <summary>个性消息规则：SM_IndMessageRule</summary>
    public class IndMessageRuleService : MessageRuleService<DTO.IndMessageRuleDTO>, Interface.IIndMessageRule
    {
        public IndMessageRuleService() : base("945") { }
    }

    /// <summary>报表手工发送的设置（每用户、菜单、报表一份）：SM_ReportManualSendRule，接收人的规则类型 949</summary>
    public class ReportManualSendService : MessageRuleService<DTO.ReportManualSendRuleDTO>, Lanmeria.TP.SM.UIP.IReportManualSend
    {
        public ReportManualSendService() : base("949") { }

        public UFTable FindTable(string selectedFields, string whereOql, Dictionary<string, object> parameters)
        {
            string sql = new DTOPersister().GetSearchSql(new DTO.ReportManualSendRuleDTO(), new OqlCommand(null, whereOql) { OPathStr = selectedFields });
            // Each dictionary entry becomes a SqlParameter named by its key, so whereOql must use
            // those same names.
            return DBSessionFactory.getDBSession().findTable(sql, parameters.Select(p => new SqlParameter(p.Key, p.Value)).ToArray());
        }
    }
}
