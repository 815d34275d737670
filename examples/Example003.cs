/*
 * Console example against the user-control database. It resets user 2 and the CSP options, binds a
 * cloud-app user to user 2 with a token, replaces the token, and reads the binding and login back.
 * It then stores an organisation binding and a last-connect time and reads them again.
 */
using System;
using System.Data.SqlClient;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DALREVIK.BE;
using Ufida.T.EAP.DALREVIK.DTO;

namespace Ufida.T.Examples
{
    /// <summary>
    /// 003 on the control database: bind T+ user 2 (u2/pwd2) to a cloud-app user and keep its tokens (J008);
    /// store the organisation's cloud-app binding and the last-connect time (J009).
    /// Input: the cloud-app user id, the access token, the organisation id.
    /// </summary>
    public static class Example003
    {
        public static void Run(string[] input)
        {
            DBSession db = DBSessionFactory.getUserCtrlTranSession();
            db.executeNonQuery("delete from eap_user where id='2'; insert into eap_user(id,name,password) values('2','u2','pwd2'); delete from eap_accinformation where name like 'CSP%'");
            // The seven CSP options are reinserted with empty values after the delete above, so
            // every run starts from the same blank organisation state.
            foreach (string name in new[] { "CSPOrgId", "CSPOrgState", "CSPOrgName", "CSPOrgKey", "CSPAccountId", "CSPLastUpdateTime", "CSPAppLastConnectTime" })
            {
                db.executeNonQuery("insert into eap_accinformation(name,value) values(@n,'')", new SqlParameter("@n", name));
            }

            CSPUserRelationBE users = new CSPUserRelationBE();
            // The refresh token is "r-" plus the access token, and expiry is a week from today, so
            // the printed expiry date can be checked by hand.
            CSPUserTokenDTO token = new CSPUserTokenDTO { CSPUserId = input[0], AccessToken = input[1], RefreshToken = "r-" + input[1], ExpiredTime = DateTime.Today.AddDays(7) };
            // The relation id is "rel-" plus the cloud user id; it is deleted before the add so a
            // rerun starts with no relation for that user.
            users.DeleteUserRelationDTO(null, "rel-" + input[0]);
            users.AddUserRelationDTO(null, new CSPUserRelationDTO { ID = "rel-" + input[0], TUserId = "2", AppEnum = CSPAppEnum.TYDH, BindState = CSPUserBindSate.Bind, LastUpdateTime = DateTime.Now,
                CSPUserObj = new CSPUserDTO { CSPUserId = input[0], CSPUserName = "cloud " + input[0], CSPUserTokenObj = token } });
            // The token object is changed in place and then passed to UpdateToken; for access
            // token "abc", the stored value read next shows "abc-2" if the update took.
            token.AccessToken = input[1] + "-2";
            users.UpdateToken(null, token, CSPAppEnum.TYDH);
            Console.WriteLine("J008 stored token: " + db.findValue("select AccessToken from EAP_AppUserAssociation where AppUserID=@u", new SqlParameter("@u", input[0])));
            // The filter is built as SQL text, so each single quote in the id is doubled to keep
            // the literal intact: o'k becomes 'o''k'.
            CSPUserRelationDTO rel = users.FindFirstUserRelationDTO(null, "AppUserID='" + input[0].Replace("'", "''") + "'", CSPAppEnum.TYDH);
            Console.WriteLine("J008 relation: T+ user " + rel.TUserId + ", " + rel.BindState + ", token " + rel.CSPUserObj.CSPUserTokenObj.AccessToken + ", expires " + rel.CSPUserObj.CSPUserTokenObj.ExpiredTime.ToString("yyyy-MM-dd"));
            Tuple<string, string> login = users.GetTUserNameAndPwdByCSPUserId(null, input[0], CSPAppEnum.TYDH);
            Console.WriteLine("J008 T+ login: " + login.Item1 + "/" + login.Item2);

            CSPOrgBE orgs = new CSPOrgBE();
            Console.WriteLine("J009 before: " + orgs.FindOrgRelationDTO(null).BindState);
            // The organisation name contains an apostrophe, so the read-back below shows whether
            // it is stored and read unchanged.
            orgs.UpdateOrgRelationDTO(null, new CSPOrgRelationDTO { BindState = CSPOrgBindState.Aready, LastUpdateTime = DateTime.Today,
                CSPOrgObj = new CSPOrgDTO { OrgId = input[2], OrgName = "O'Brien Ltd", OrgKey = "k-" + input[2], OrgAccountId = "001" } });
            CSPOrgRelationDTO org = orgs.FindOrgRelationDTO(null);
            Console.WriteLine("J009 after: " + org.BindState + " " + org.CSPOrgObj.OrgId + " " + org.CSPOrgObj.OrgName + " " + org.CSPOrgObj.OrgKey + " account " + org.CSPOrgObj.OrgAccountId + " at " + org.LastUpdateTime.ToString("yyyy-MM-dd"));
            // A fixed timestamp with non-zero hours, minutes and seconds makes the printed
            // last-connect value easy to compare with the one stored.
            orgs.UpdateCSPAppLastConnectTime(null, new DateTime(2026, 1, 2, 3, 4, 5));
            Console.WriteLine("J009 last connect: " + orgs.GetCSPAppLastConnectTime(null));
        }
    }
}
