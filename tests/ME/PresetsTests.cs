/*
 * Builds a new account with the wizard, adds only business rows, signs in and checks that the
 * member and dashboard presets work without further setup. A stored-value top-up for card K01 is
 * created with IsAudit set and identifies organ, settle style and bank account by code or name
 * only. It is checked through its post-state name in eap_enum and the member's balance. The
 * person-analysis report settings are then checked to include the ywy_sale key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.ME.DTO;
using Ufida.T.ME.Interface;
using Ufida.T.RCHK.UIP;
using Ufida.T.Tests.Platform;
using Xunit;

namespace Ufida.T.Tests.ME
{
    /// <summary>On an account made with the wizard, with business rows only, the member and dashboard presets are there.</summary>
    public class PresetsTests
    {
        [Fact]
        public void A_new_accounts_top_up_is_audited_with_its_post_state_and_the_person_dashboard_answers_its_settings()
        {
            // A new GUID-named folder keeps this wizard account apart from other tests' data.
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "tplus-151-" + Guid.NewGuid().ToString("N")));
            // MakeAccount returns the data source name that the later getDBSession(ds) calls need
            // to reach this account's tables.
            string ds = Wizard.MakeAccount(75, "a75", "pw75", "Member");
            // the user's rows: organ 01, retail customer, settle style and bank account, member type 01 with stored value, member V01
            DBSessionFactory.getDBSession(ds).executeNonQuery("insert into AA_MarketingOrgan (id,code,name) values (1,'01','总部'); insert into AA_Partner (id,code,name,sellcustomer,disabled,idmarketingOrgan) values (9,'C09','零售客户',1,0,1);" +
                "insert into AA_SettleStyle (id,code,name) values (1,'01','现金'); insert into AA_BankAccount (id,code,name) values (1,'01','现金户'); insert into AA_DR_MemberType (id,code,name,isstorage) values (1,'01','普通',1);" +
                "insert into AA_DR_MemberNew (id,code,name,cardcode,idmembertype,memberstate,effectivedate,ts) values (1,'V01','王一','K01',1,'1636','2026-01-01','t1'); insert into AA_DR_Member_Storage (idmember,balancestorage,totalstorage) values (1,0,0)");
            // Sign-in comes after the rows are inserted, so the services run as a user of account
            // 75.
            Wizard.SignIn(75, "a75", "pw75");
            // References are given by code, name or card code, never by id, so the service has to
            // resolve K01, 01, 现金 and 现金户 against the inserted rows.
            ServiceFactory.getService<IMemberStorage>().CreateMemberStorage(new MemberStorageDTO { ExternalCode = "T-1", StorageAmount = 100, VoucherDate = DateTime.Today, MarketingOrgan = new Ufida.T.AA.DTO.MarketingOrganDTO { Code = "01" },
                StorageDetails = new List<MemberStorageDetailDTO> { new MemberStorageDetailDTO { Member = new Ufida.T.AA.DR.DTO.MemberDTO { CardCode = "K01" }, ThisStorageAmount = 100 } },
                StorageMutiSettleDetails = new List<MemberStorageMutiSettleDetailDTO> { new MemberStorageMutiSettleDetailDTO { StorageAmount = 100,
                    SettleStyle = new Ufida.T.AA.DTO.SettleStyleDTO { Name = "现金" }, BankAccount = new Ufida.T.AA.DTO.BankAccountDTO { Name = "现金户" } } } }, new Dictionary<string, object> { { "IsAudit", true } });
            // The post state is read through eap_enum rows of type DocPostStates. A balance of 100
            // shows the audited top-up reached member 1.
            Assert.Equal("已审核|100", DBSessionFactory.getDBSession(ds).findValue("select e.name||'|'||(select cast(balancestorage as int) from AA_DR_Member where id=1) from ME_MemberStorage s join eap_enum e on e.id=s.poststate and e.enumType='DocPostStates'"));
            Assert.Contains("\"key\":\"ywy_sale\"", JsonConvert.SerializeObject(new RCHKReportController().GetSettings("PersonAnalysis")));
        }
    }
}
