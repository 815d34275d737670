/*
 * Reads SM_MessageAssociateInfo from the current account's database, putting the caller's whereOql
 * verbatim after where; the one-argument FindTable selects every column.
 */
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.SM.MessageCenter.Service
{
    /// <summary>消息对象的关联接收人（客户、业务员……，associatetype 为枚举 236 的项）：账套库的 SM_MessageAssociateInfo（schema/messageassociate.sql），条件由调用者给出</summary>
    public class MessageAssociateInfoService : IMessageAssociateInfo
    {
        public UFTable FindTable(string whereOql) { return FindTable("*", whereOql); }

        public UFTable FindTable(string selectedFields, string whereOql) { return DBSessionFactory.getDBSession().findTable("select " + selectedFields + " from SM_MessageAssociateInfo where " + whereOql); }
    }
}
