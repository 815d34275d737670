/*
 * Reads and updates users and group members in account databases, and takes account and user
 * counts from the system library. User lookups go through DTOPersister and then through Named,
 * which copies the person's name onto the user. The other queries are plain SQL run through
 * DBSessionFactory sessions. Some members get their database from the context user's DataSource
 * through CurrentDataSource, some take a dsName, and some use the default or system session.
 * GetDecUsers walks through every listed account database in turn.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Lanmeria.TP.EAP.Cloud.Interface;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Privilege.Interface;

namespace Ufida.T.EAP.Privilege.Service
{
    /// <summary>
    /// 用户与用户组（plainest form）: 账套库的 eap_user，带上其人员（AA_Person，IdPerson）与营销机构；组的成员是 EAP_UserGroupRelation。
    /// 给了数据源名（dsName）的查那个库，否则查当前用户的账套。当前用户是登录的用户：账套里有他的行用那一行，否则是系统库里登录所查的那一行；
    /// 他的营销机构是登录时定下的（UserInfo.CurrentMarketOrg），上下文没有的是他 eap_user 的 IdMarketingOrgan，那也为空的如登录所取。
    /// 购买信息没有许可：购买的账套数、用户数为0，已用的是表里的。
    /// </summary>
    public class UserService : IUserService, IUserListService, IGroupService
    {
        /// <summary>
        /// Searches with the OQL where text as given and passes each result through Named, so every
        /// returned user carries its person's name.
        /// </summary>
        private static IList<DTO.UserDTO> Find(string dsName, string whereOql)
        {
            return new DTOPersister(DBSessionFactory.getDBSession(dsName)).Search(new UserDTO(), new OqlCommand(null, whereOql)).Cast<DTO.UserDTO>().Select(Named).ToList();
        }

        private static UserDTO FindOne(string dsName, object id)
        {
            // The template is the Privilege.UserDTO subclass. The result goes through Named and is
            // then cast back to that type, so a null search result stays null.
            return (UserDTO)Named(new DTOPersister(DBSessionFactory.getDBSession(dsName)).SearchByID(new UserDTO(), id) as DTO.UserDTO);
        }

        /// <summary>用户带上其人员的姓名</summary>
        private static DTO.UserDTO Named(DTO.UserDTO user)
        {
            // PersonName and PersionName both get the same value. A user without a Person gets
            // null in both, and a null user is returned as is.
            if (user != null) user.PersonName = user.PersionName = user.Person == null ? null : user.Person.Name;
            return user;
        }

        private static string CurrentDataSource
        {
            // This is null when the context has no user, and callers then pass a null data source
            // name to getDBSession.
            get { return TPContext.Current.User == null ? null : TPContext.Current.User.DataSource; }
        }

        public DTO.UserDTO FindById(object id)
        {
            return FindOne(CurrentDataSource, id);
        }

        public IList<DTO.UserDTO> FindList(string where)
        {
            return Find(CurrentDataSource, where);
        }

        public IList<DTO.UserDTO> FindListWithPersonInfo(string where)
        {
            // Runs the same query as FindList, because Named has already filled in the person's
            // name.
            return Find(CurrentDataSource, where);
        }

        public UserDTO GetCurrentUser()
        {
            UserInfo info = TPContext.Current.User;
            // With no context user, or a user whose UserID is empty, this returns null without
            // touching the database.
            if (info == null || string.IsNullOrEmpty(info.UserID)) return null;
            // The account database is tried first and the system library second. For example, a
            // login that exists only in the system library is found on the second try.
            UserDTO user = FindOne(info.DataSource, info.UserID) ?? FindOne(DBSessionFactory.SystemDataSource, info.UserID);
            if (user == null) return user;
            // The organ ID is chosen in this order: the context's CurrentMarketOrg.ID, then the
            // user's IdMarketingOrgan, then FirstMarketingOrgan on the account database. When the
            // context has a CurrentMarketOrg, its ID is used even if that ID is null.
            object org = info.CurrentMarketOrg != null ? info.CurrentMarketOrg.ID : user.IdMarketingOrgan ?? Ufida.T.SM.Login.Service.LoginService.FirstMarketingOrgan(DBSessionFactory.getDBSession(info.DataSource));
            if (org == null || org is DBNull) return user;
            // The organ is read from the context user's account database even when the user came
            // from the system library. MarketingOrganDTO and MarketingOrgan both point to it.
            user.MarketingOrganDTO = user.MarketingOrgan = (MarketingOrganDTO)new DTOPersister(DBSessionFactory.getDBSession(info.DataSource)).SearchByID(new MarketingOrganDTO(), org);
            // IdMarketingOrgan is rewritten from the loaded organ, so an organ ID that finds no
            // row clears it to null.
            user.IdMarketingOrgan = user.MarketingOrganDTO == null ? null : user.MarketingOrganDTO.ID;
            return user;
        }

        public UserDTO FindById(string dsName, string id)
        {
            return FindOne(dsName, id);
        }

        public UserDTO FindByIdNoCache(string dsName, string id)
        {
            // Does the same lookup as FindById(dsName, id).
            return FindOne(dsName, id);
        }

        /// <summary>名称、手机号或邮箱是 value 的用户</summary>
        public UserDTO FindByNameMobileEmail(string dsName, string value)
        {
            // One parameter serves all three columns, and a null value is searched as an empty
            // string.
            object id = DBSessionFactory.getDBSession(dsName).findValue("select id from eap_user where name=@v or mobile=@v or email=@v", new SqlParameter("@v", value ?? ""));
            // If no row is found or the ID is a DB null, this returns null. Otherwise the full
            // user is loaded by that ID.
            return id == null || id is DBNull ? null : FindOne(dsName, id);
        }

        /// <summary>当前账套的全部用户；isSystem、isStoped 是 True/False</summary>
        public UFTable FindAll()
        {
            // Both flags come back as the text True or False. Any value other than 1, NULL
            // included, reads as False.
            return DBSessionFactory.getDBSession(CurrentDataSource).findTable("select id, code, name, ActorType, case when IsSystem=1 then 'True' else 'False' end as isSystem, " +
                "case when isStoped=1 then 'True' else 'False' end as isStoped from eap_user");
        }

        /// <summary>用户的人员（AA_Person）：disabled 是 True/False；手机号、邮箱人员表没有，为空</summary>
        public UFTable GetPerson(string userId)
        {
            // The inner join drops a user who has no matching AA_Person, which gives an empty
            // table.
            return DBSessionFactory.getDBSession(CurrentDataSource).findTable("select p.name, case when p.disabled=1 then 'True' else 'False' end as disabled, '' as mobilePhoneNo, '' as emailAddr " +
                "from eap_user u join AA_Person p on p.id=u.IdPerson where u.id=@id", new SqlParameter("@id", userId ?? ""));
        }

        /// <summary>名称是 userName 的用户（其人员：IdPerson）</summary>
        public UFTable GetUserByName(string userName)
        {
            return DBSessionFactory.getDBSession(CurrentDataSource).findTable("select * from eap_user where name=@n", new SqlParameter("@n", userName ?? ""));
        }

        /// <summary>条件内的人员</summary>
        public IList<PersonDTO> FindPersonList(string whereSql)
        {
            return ServiceFactory.getService<IPersonService>().FindList(whereSql).Cast<PersonDTO>().ToList();
        }

        /// <summary>条件内当前用户有行权限的人员（管理员、或没有存人员行的用户：全部）</summary>
        public IList<PersonDTO> FindPersonList(string whereSql, string menuCode)
        {
            // The row-permission SQL for PersonDTO is requested with an empty user name. A trimmed
            // result of 1=1 means there is no limit.
            string rows = ServiceFactory.getService<IHoldRowAuthService>().GetRowAuthSqlByName(string.Empty, "PersonDTO");
            // Otherwise the condition is wrapped. For example, whereSql Code like 'A%' with rows
            // select id from T becomes (Code like 'A%') and PersonDTO.ID in (select id from T).
            return FindPersonList(rows.Trim() == "1=1" ? whereSql : "(" + whereSql + ") and PersonDTO.ID in (" + rows + ")");
        }

        /// <summary>账套（dsName）中有绑定了云用户（CloudUserId）的管理员</summary>
        public bool IsHaveAdminCloudUser(string dsName)
        {
            // ifnull treats a NULL CloudUserId as empty, so only admins with a non-empty
            // CloudUserId are counted.
            return Convert.ToInt32(DBSessionFactory.getDBSession(dsName).findValue("select count(*) from eap_user where isAdmin=1 and ifnull(CloudUserId,'')<>''")) > 0;
        }

        public void Update(string dsName, DTO.UserDTO user)
        {
            new DTOPersister(DBSessionFactory.getDBSession(dsName)).Update(user);
        }

        /// <summary>未停用的用户数</summary>
        public int GetUsedUsersWithSystem()
        {
            // Uses the default session. Rows with NULL in isStoped or IsSystem fail the =
            // comparison and are not counted.
            return Convert.ToInt32(DBSessionFactory.getDBSession().findValue("select count(*) from eap_user where isStoped=0 and IsSystem=0"));
        }

        /// <summary>卡的购买信息：没有许可，什么都没买</summary>
        public Dictionary<string, string> GetBuyInfo(string cdKey)
        {
            string users = GetUsedUsersWithSystem().ToString();
            // Counts the system-library accounts whose cState is below 100 or NULL, which is the
            // same filter GetAccountsByCDKey lists.
            string accounts = Convert.ToString(DBSessionFactory.getDBSession(DBSessionFactory.SystemDataSource).findValue("select count(*) from EAP_Account where cState<100 or cState is null"));
            // Both bought counts are fixed at 0, and ActiveUser equals HadUserNum. For example, 12
            // users and 3 accounts give BuyAccountNum 0, HadAccountNum 3, BuyUserNum 0, ActiveUser
            // 12 and HadUserNum 12.
            return new Dictionary<string, string> { { "BuyAccountNum", "0" }, { "HadAccountNum", accounts }, { "BuyUserNum", "0" }, { "ActiveUser", users }, { "HadUserNum", users } };
        }

        /// <summary>卡（CD key）的账套：这里只有一张卡，即系统库 EAP_Account 中在用的账套（cState 小于100）</summary>
        public DataTable GetAccountsByCDKey(string cdKey)
        {
            return DBSessionFactory.getDBSession(DBSessionFactory.SystemDataSource).findDataTable("select cAcc_Num,cAcc_Name,DsName from EAP_Account where cState<100 or cState is null order by cAcc_Num");
        }

        /// <summary>卡的各账套的用户</summary>
        public DataTable GetUsersByCDKey(string cdKey, string condition, string accNum)
        {
            return GetDecUsers(condition, accNum);
        }

        /// <summary>各账套（给了账套号的只那一个）库中 eap_user 的用户，带其账套、人员姓名与所在组；condition 是对用户（u）的条件</summary>
        public DataTable GetDecUsers(string condition, string accNum)
        {
            DataTable users = new DataTable();
            foreach (DataRow acc in GetAccountsByCDKey(null).Rows)
            {
                // accNum is compared as a number, so 003 matches account 3. A non-numeric accNum
                // or cAcc_Num makes Convert.ToInt32 throw.
                if (!string.IsNullOrWhiteSpace(accNum) && Convert.ToInt32(accNum) != Convert.ToInt32(acc["cAcc_Num"])) continue;
                // condition is pasted into the SQL text after where and must use the alias u. The
                // account number, name and data source come in as parameters and tag every row.
                // GroupName holds the group IDs joined by group_concat, and IsMobile and RoleCode
                // are null.
                DataTable dt = DBSessionFactory.getDBSession(Convert.ToString(acc["DsName"])).findDataTable("select u.id, u.id as UserID, u.name as Name, u.mobile, u.email, p.name as RealName, " +
                    "(select group_concat(groupid) from EAP_UserGroupRelation r where r.userid=u.id) as GroupName, u.IsWeb, null as IsMobile, u.isStoped, null as RoleCode, u.CloudUserId, " +
                    "@num as cAcc_Num, @name as cAcc_Name, @ds as DsName from eap_user u left join AA_Person p on p.id=u.IdPerson" + (string.IsNullOrWhiteSpace(condition) ? "" : " where " + condition) + " order by u.id",
                    new SqlParameter("@num", acc["cAcc_Num"]), new SqlParameter("@name", acc["cAcc_Name"]), new SqlParameter("@ds", acc["DsName"]));
                // The first account's table supplies the columns, and rows from later tables are
                // imported into that shape. If no account matches, the result is a DataTable with
                // no columns.
                if (users.Columns.Count == 0) users = dt.Clone();
                foreach (DataRow dr in dt.Rows) users.ImportRow(dr);
            }
            return users;
        }

        public void Delete(DTO.UserDTO dto)
        {
            // Delete, FindTable and FindPage use a DTOPersister on the default session, not on
            // CurrentDataSource.
            new DTOPersister().Delete(dto);
        }

        public UFTable FindTable(string selectedFields, string whereOql)
        {
            return new DTOPersister().SearchTable(new DTO.UserDTO(), new OqlCommand(null, whereOql) { OPathStr = selectedFields });
        }

        public UFTable FindPage(out int totalCount, out int totalPage, string whereOql, int currentPage, int pageSize, string selectedFields, string aggregateFields)
        {
            // currentPage is 1-based while the persister's page is 0-based, so page 1 is passed as
            // 0.
            return new DTOPersister().SearchTablePage(out totalCount, out totalPage, currentPage - 1, pageSize, new DTO.UserDTO(), new OqlCommand(null, whereOql) { OPathStr = selectedFields });
        }

        /// <summary>账套主管：当前账套主管组（5）的成员</summary>
        public bool IsAccountManager(string userId)
        {
            // Checks the members of group 5 in the current account. The user ID is compared as
            // exact text, case included.
            return FindUser(CurrentDataSource, "5").DataTable.Rows.Cast<DataRow>().Any(r => Convert.ToString(r["UserID"]) == userId);
        }

        /// <summary>组的成员：UserID</summary>
        public UFTable FindUser(string dsName, string groupId)
        {
            // groupId is sent as a parameter, and UserID is the only column returned.
            return DBSessionFactory.getDBSession(dsName).findTable("select userid as UserID from EAP_UserGroupRelation where groupid=@g", new SqlParameter("@g", groupId));
        }
    }
}
