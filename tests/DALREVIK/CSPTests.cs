/*
 * Tests the cloud-app user and organisation binding classes against a new control database for
 * each test instance. The constructor points the session factory at a fresh temp folder, then
 * seeds user 2 and the empty CSP rows of eap_accinformation that the organisation methods read and
 * update. Bind adds one relation through CSPUserRelationBE. The tests then read it back through
 * the same class, or with raw SQL on the db session, to see what was actually stored.
 */
using System;
using System.IO;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DALREVIK.BE;
using Ufida.T.EAP.DALREVIK.DTO;
using Xunit;

namespace Ufida.T.Tests.DALREVIK
{
    /// <summary>J008, J009: cloud-app user and organisation bindings in the control database.</summary>
    public class CSPTests
    {
        private readonly DBSession db;
        private readonly CSPUserRelationBE users = new CSPUserRelationBE();
        private readonly CSPOrgBE orgs = new CSPOrgBE();

        public CSPTests()
        {
            // xunit builds a new instance for each test, so the GUID-named folder gives every test
            // its own database.
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "tplus-003-" + Guid.NewGuid().ToString("N")));
            db = DBSessionFactory.getUserCtrlTranSession();
            // The raw update of CSPOrgState in the last test changes something only because its
            // row is inserted here, with an empty value.
            db.executeNonQuery("insert into eap_user(id,name,password) values('2','u2','p2');"
                + "insert into eap_accinformation(name,value) values('CSPOrgId',''),('CSPOrgState',''),('CSPOrgName',''),('CSPOrgKey',''),('CSPAccountId',''),('CSPLastUpdateTime',''),('CSPAppLastConnectTime','')");
        }

        /// <summary>
        /// Stores one relation with id "r-" plus the cloud user id, tied to user 2. The apostrophe
        /// in the name tests quoting on the way in and out. State defaults to Bind, so only the
        /// unbound test passes another.
        /// </summary>
        private void Bind(string cspUser, string token, CSPUserBindSate state = CSPUserBindSate.Bind)
        {
            users.AddUserRelationDTO(null, new CSPUserRelationDTO { ID = "r-" + cspUser, TUserId = "2", BindState = state, LastUpdateTime = DateTime.Now,
                CSPUserObj = new CSPUserDTO { CSPUserId = cspUser, CSPUserName = "O'Neil", CSPUserTokenObj = new CSPUserTokenDTO { CSPUserId = cspUser, AccessToken = token, RefreshToken = "r", ExpiredTime = DateTime.Today } } });
        }

        [Fact]
        public void J008_tokens_are_stored_encrypted_and_the_bound_user_logs_in()
        {
            Bind("c1", "a1");
            users.UpdateToken(null, new CSPUserTokenDTO { CSPUserId = "c1", AccessToken = "a2", RefreshToken = "r2", ExpiredTime = DateTime.Today }, CSPAppEnum.TYDH);
            // The raw column differs from the plain token that was passed in, while the lookup
            // below returns it as plain text: the token is stored encrypted.
            Assert.NotEqual("a2", db.findValue("select AccessToken from EAP_AppUserAssociation"));
            CSPUserRelationDTO rel = users.FindFirstUserRelationDTO(null, "AppUserID='c1'", CSPAppEnum.TYDH);
            Assert.Equal("a2", rel.CSPUserObj.CSPUserTokenObj.AccessToken);
            Assert.Equal("O'Neil", rel.CSPUserObj.CSPUserName);
            // For a bound cloud user, the login lookup returns the name and password of the linked
            // user 2.
            Assert.Equal(Tuple.Create("u2", "p2"), users.GetTUserNameAndPwdByCSPUserId(null, "c1", CSPAppEnum.TYDH));
            // The same cloud user under the other app value finds nothing, so lookups are scoped
            // by app.
            Assert.Null(users.FindFirstUserRelationDTO(null, "AppUserID='c1'", CSPAppEnum.SKDZ));
        }

        [Fact]
        public void An_unbound_user_does_not_log_in_and_a_plain_guid_token_reads_as_is()
        {
            Bind("c2", "x", CSPUserBindSate.ToBind);
            // A relation in ToBind state gives no login, so GetTUserNameAndPwdByCSPUserId returns
            // null.
            Assert.Null(users.GetTUserNameAndPwdByCSPUserId(null, "c2", CSPAppEnum.TYDH));
            string guid = Guid.NewGuid().ToString();
            // Writes an unencrypted GUID token and a GUID-form bind state straight into the table.
            // Reading must accept both: the token as is, and the state as ToBind.
            db.executeNonQuery("update EAP_AppUserAssociation set AccessToken='" + guid + "', BindState='B2B56BA9-5972-4F2E-B6FF-1BC474C22F4F'");
            CSPUserRelationDTO rel = users.FindUserRelationDTOList(null, null)[0];
            Assert.Equal(guid, rel.CSPUserObj.CSPUserTokenObj.AccessToken);
            Assert.Equal(CSPUserBindSate.ToBind, rel.BindState);
        }

        [Fact]
        public void J009_organisation_binding_and_last_connect_time()
        {
            // With the seeded empty values, the organisation reads as ToBind.
            Assert.Equal(CSPOrgBindState.ToBind, orgs.FindOrgRelationDTO(null).BindState);
            orgs.UpdateOrgRelationDTO(null, new CSPOrgRelationDTO { BindState = CSPOrgBindState.Aready, LastUpdateTime = DateTime.Today,
                CSPOrgObj = new CSPOrgDTO { OrgId = "o1", OrgName = "A'B", OrgKey = "k", OrgAccountId = "001" } });
            // This overload takes only name, state and account id. The assert below shows that org
            // id, key and last update time keep the values of the full update.
            orgs.UpdateOrgRelationDTO(null, "A'C", CSPOrgBindState.UnBind, "002");
            CSPOrgRelationDTO org = orgs.FindOrgRelationDTO(null);
            Assert.Equal(new object[] { CSPOrgBindState.UnBind, "o1", "A'C", "k", "002", DateTime.Today },
                new object[] { org.BindState, org.CSPOrgObj.OrgId, org.CSPOrgObj.OrgName, org.CSPOrgObj.OrgKey, org.CSPOrgObj.OrgAccountId, org.LastUpdateTime });
            // An empty CSPAppLastConnectTime value reads as null.
            Assert.Null(orgs.GetCSPAppLastConnectTime(null));
            orgs.UpdateCSPAppLastConnectTime(null, new DateTime(2026, 1, 2, 3, 4, 5));
            Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5), orgs.GetCSPAppLastConnectTime(null));
        }

        [Fact]
        public void An_old_state_id_reads_as_its_state()
        {
            db.executeNonQuery("update eap_accinformation set value='A8FFC779-EA45-4FB4-A920-716286368D8B' where name='CSPOrgState'");
            Assert.Equal(CSPOrgBindState.Aready, orgs.FindOrgRelationDTO(null).BindState);
        }
    }
}
