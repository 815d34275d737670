/*
 * Deletes and looks up rows of SM_SMSTemplate, by id or by message object, send time and Dalrevik
 * flag. Every lookup ends in the private string-based Find, which reads only id, MessageObject and
 * SelectFields from the first matching row into a new SMSTemplateDTO.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.VoucherExt.DTO;

namespace Ufida.T.SM.MessageCenter.Service
{
    /// <summary>
    /// 消息模板：账套库的 SM_SMSTemplate（schema/messagecenter.sql）。消息对象的默认模板按卡片给的键找：消息对象、
    /// 发送时段（不给是空串），短信模板 Dalrevik=0，发工作圈/内部消息的内容 Dalrevik=1；没有则为 null。
    /// </summary>
    public class SMSTemplateService : ISMSTemplate
    {
        public void Delete(string id)
        {
            DBSessionFactory.getDBSession().executeNonQuery("delete from SM_SMSTemplate where id=@id", new SqlParameter("@id", id));
        }

        public SMSTemplateDTO FindByID(string id) { return Find("id=@id", new SqlParameter("@id", id)); }

        public SMSTemplateDTO FindDtoByObject(string messageObject) { return FindDtoByObject(messageObject, string.Empty); }

        public SMSTemplateDTO FindDtoByObject(string messageObject, string sendTime) { return Find(messageObject, sendTime, 0); }

        public SMSTemplateDTO FindDtoByObjectForDalrevik(string messageObject) { return FindDtoByObjectForDalrevik(messageObject, string.Empty); }

        public SMSTemplateDTO FindDtoByObjectForDalrevik(string messageObject, string sendTime) { return Find(messageObject, sendTime, 1); }

        private static SMSTemplateDTO Find(string messageObject, string sendTime, int dalrevik)
        {
            // Null keys become empty strings and a null SendTime column compares as empty, so a
            // template stored without a send time matches the one-argument overloads.
            return Find("MessageObject=@o and coalesce(SendTime,'')=@t and Dalrevik=@d", new SqlParameter("@o", messageObject ?? string.Empty), new SqlParameter("@t", sendTime ?? string.Empty), new SqlParameter("@d", dalrevik));
        }

        private static SMSTemplateDTO Find(string where, params SqlParameter[] parameters)
        {
            DataTable dt = DBSessionFactory.getDBSession().findDataTable("select id,MessageObject,SelectFields from SM_SMSTemplate where " + where, parameters);
            // With several matches the first row returned is used; the query gives no ordering.
            if (dt.Rows.Count == 0) return null;
            return new SMSTemplateDTO { ID = Convert.ToString(dt.Rows[0]["id"]), MessageObject = Convert.ToString(dt.Rows[0]["MessageObject"]), SelectFields = Convert.ToString(dt.Rows[0]["SelectFields"]) };
        }
    }
}
