/*
 * Stores and queries internal messages through the default session. SendMessage writes one
 * PLT_Message row, then one inbox row for each recipient that has a UserId, and one outbox row
 * when a sender is known. The other methods read or update those rows, where inbox rows start
 * unread and outbox rows start read. Message templates are read from SM_SMSTemplate, and
 * GetSettings returns null.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.MessageCenter.DTO;
using Ufida.T.EAP.MessageCenter.Interface;

namespace Ufida.T.EAP.MessageCenter.Service
{
    /// <summary>
    /// 消息中心：站内消息存于 PLT_Message，收发件箱是 PLT_MessageBox（direction 1 收件、2 发件，isDelete 删除标记）。
    /// 这里没有邮件、短信的发送设置：CheckSettings 只答站内消息，别的消息不发，只记日志。
    /// </summary>
    public class MessageCenterService : IMessageCenterService
    {
        private static readonly ILog log = LogManager.GetLogger("MessageCenter");

        private static DBSession getDBSession() { return DBSessionFactory.getDBSession(); }

        public void SendMessage(UFMessage message)
        {
            // Type is dynamic, so the static object.Equals is used: a boxed MessageType.Internal
            // matches by value, while null, an int or any other type takes the logging path.
            if (!Equals(message.Type, MessageType.Internal))
            {
                // Nothing is written to the database for these messages; the log line lists each
                // recipient's Address.
                log.Info("no " + message.Type + " settings, not sent: " + message.Subject + " to " + string.Join(";", message.To.Select(a => a.Address)));
                return;
            }
            DBSession db = getDBSession();
            string id = Guid.NewGuid().ToString();
            // From is dynamic, so a non-null value must expose UserId; FindById fills it with a
            // MessageAddress.
            string sender = message.From == null ? null : message.From.UserId;
            // Null text fields are stored as empty strings and a null Priority as 0; SendTime is
            // local time in yyyy-MM-dd HH:mm:ss text, which sorts in the same order as the times.
            db.executeNonQuery("insert into PLT_Message(id,Subject,Body,Category,Priority,SenderId,SendTime) values(@id,@s,@b,@c,@p,@f,@t)", new SqlParameter("@id", id), new SqlParameter("@s", (object)message.Subject ?? ""),
                new SqlParameter("@b", (object)message.Body ?? ""), new SqlParameter("@c", (object)message.Category ?? ""), new SqlParameter("@p", message.Priority == null ? 0 : (int)message.Priority), new SqlParameter("@f", (object)sender ?? ""), new SqlParameter("@t", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
            // Recipients without a UserId, such as address-only ones, get no inbox row, while a
            // repeated UserId gets a row for each occurrence.
            foreach (MessageAddress to in message.To.Where(a => !string.IsNullOrEmpty(a.UserId)))
                AddToBox(db, id, to.UserId, 1);
            // Without a sender, the message row keeps an empty SenderId and no outbox row is
            // added.
            if (sender != null) AddToBox(db, id, sender, 2);
        }

        private static void AddToBox(DBSession db, string idMessage, string userId, int direction)
        {
            // isUnread is 1 only for inbox rows; each box row gets its own GUID, which is the
            // idInBox that the state and delete methods take.
            db.executeNonQuery("insert into PLT_MessageBox(id,idMessage,UserId,isUnread,isDelete,direction) values(@id,@m,@u,@r,0,@d)", new SqlParameter("@id", Guid.NewGuid().ToString()),
                new SqlParameter("@m", idMessage), new SqlParameter("@u", userId), new SqlParameter("@r", direction == 1 ? 1 : 0), new SqlParameter("@d", direction));
        }

        public UFMessage FindById(object id)
        {
            // Looks up by message id, not box id, and returns null when no row matches.
            UFTable t = getDBSession().findTable("select * from PLT_Message where id=@id", new SqlParameter("@id", Convert.ToString(id)));
            if (t.Rows.Count == 0) return null;
            var r = t.DataTable.Rows[0];
            // Priority is cast back from its stored integer, and Type is always Internal because
            // only internal messages are stored; the sender comes back as a MessageAddress with
            // only UserId, and To stays empty.
            return new UFMessage { Subject = r["Subject"], Body = r["Body"], Category = r["Category"], Priority = (MessagePriority)Convert.ToInt32(r["Priority"]), From = new MessageAddress { UserId = Convert.ToString(r["SenderId"]) }, Type = MessageType.Internal };
        }

        public void SetMessageState(string idInBox, bool isUnread, string userId)
        {
            // Because UserId must match too, an id from another user's box updates nothing.
            getDBSession().executeNonQuery("update PLT_MessageBox set isUnread=@r where id=@id and UserId=@u", new SqlParameter("@r", isUnread ? 1 : 0), new SqlParameter("@id", idInBox), new SqlParameter("@u", userId));
        }

        public void SetMessageState(IList<string> idInBoxs, bool isUnread, string userId)
        {
            foreach (string id in idInBoxs) SetMessageState(id, isUnread, userId);
        }

        public void DeleteMessageFromMessageBox(string idInBox, string messageId, int direction)
        {
            // Soft delete in which all three keys must match, so a wrong direction leaves the row
            // unchanged; the PLT_Message row is kept.
            getDBSession().executeNonQuery("update PLT_MessageBox set isDelete=1 where id=@id and idMessage=@m and direction=@d", new SqlParameter("@id", idInBox), new SqlParameter("@m", messageId), new SqlParameter("@d", direction));
        }

        /// <summary>
        /// Matches SendMessage, which stores only Internal messages.
        /// </summary>
        public bool CheckSettings(MessageType type) { return type == MessageType.Internal; }

        /// <summary>id 的消息模板（SM_SMSTemplate），没有时为 null</summary>
        public MessageTemplate GetMessageTemplate(string id)
        {
            UFTable t = getDBSession().findTable("select id,MessageObject,SelectFields from SM_SMSTemplate where id=@id", new SqlParameter("@id", id));
            if (t.Rows.Count == 0) return null;
            var r = t.DataTable.Rows[0];
            return new MessageTemplate { ID = Convert.ToString(r["id"]), MessageObject = Convert.ToString(r["MessageObject"]), SelectFields = Convert.ToString(r["SelectFields"]) };
        }

        public dynamic GetSettings(params object[] args) { return null; }

        /// <summary>收件箱（direction 1）或发件箱（2）的一页（pageIndex 从 0 起）：whereOql、sortSql 是列表给的，落在箱子和消息合成的行上</summary>
        public UFTable FindFieldPageWithDirection(ref int totalCount, ref int totalPage, string whereOql, string sortSql, int pageIndex, int pageSize, object direction)
        {
            // The derived table t names the box row's id idInBox and the message id MessageId, so
            // whereOql and sortSql must use those names; rows flagged isDelete are not filtered
            // out here.
            string from = "from (select b.id as idInBox,b.idMessage as MessageId,b.UserId,b.isUnread,b.isDelete,m.Subject,m.Body,m.Category,m.Priority,m.SenderId,m.SendTime from PLT_MessageBox b join PLT_Message m on m.id=b.idMessage where b.direction=@d) t"
                + (string.IsNullOrWhiteSpace(whereOql) ? "" : " where " + whereOql);
            DBSession db = getDBSession();
            // The count uses the same from clause, so totalCount covers exactly the rows that
            // whereOql keeps.
            totalCount = Convert.ToInt32(db.executeScalar("select count(*) " + from, new SqlParameter("@d", Convert.ToInt32(direction))));
            // Ceiling division: 25 rows with pageSize 10 give (25 + 9) / 10 = 3 pages.
            totalPage = pageSize <= 0 ? 1 : (totalCount + pageSize - 1) / pageSize;
            // sortSql is appended as is, so it must carry its own " order by "; the offset is
            // pageIndex times pageSize, with a negative index treated as 0, so page 2 of size 10
            // skips 20 rows.
            return db.findTable("select * " + from + (string.IsNullOrEmpty(sortSql) ? " order by SendTime desc" : sortSql) + (pageSize > 0 ? " limit @n offset @o" : ""), new SqlParameter("@d", Convert.ToInt32(direction)),
                new SqlParameter("@n", pageSize), new SqlParameter("@o", Math.Max(pageIndex, 0) * pageSize));
        }
    }
}
