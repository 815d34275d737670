/*
 * Drives the WL services the way a client does. Rest wraps each call in the REST handler's Api
 * form field, using the method name lanmeria.WL.<service>.<method>, sends it in session wl, and
 * returns the status followed by the JSON body; tests parse that body from its first brace or
 * after four characters. Each test gets its own data folder, a signed-in user (id 1, name demo,
 * person 5) and an IRowAuthService from ServiceStandIn, which Dispose unregisters. Tests seed only
 * the rows they need with SQL and call the services, using a TmsStandIn HTTP server found through
 * TPLUS_TmsServer for J208. They then check stored rows or the JSON answers. The report tests call
 * ReportEngine.Execute directly.
 */
using Ufida.T.BAP.Base.Report;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting.Messaging;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Session;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.Stubs;
using Newtonsoft.Json.Linq;
using Ufida.T.Tests.Rest;
using Ufida.T.WL.DTO;
using Ufida.T.WL.Interface;
using Xunit;

namespace Ufida.T.Tests.WL
{
    /// <summary>J204-J206, J208 (TMS: the stand-in), J210: the WL services over REST (015's handler, the registry finds them); J211 through the report dispatch.</summary>
    public class LogisticsWageServiceTests : IDisposable
    {
        /// <summary>
        /// Opened after the data folder and user are set, so it reads the same database the
        /// services write.
        /// </summary>
        private readonly DBSession db;

        /// <summary>
        /// The services registered for every test and unregistered in Dispose; a type added here is
        /// covered by both.
        /// </summary>
        private static readonly Type[] Answered = { typeof(IRowAuthService) };

        public void Dispose() { foreach (Type t in Answered) ServiceFactory.Register(t, null); }

        public LogisticsWageServiceTests()
        {
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "tplus-059-" + Guid.NewGuid().ToString("N")));
            // The session slot holds wl, the same session name Rest passes to the handler.
            CallContext.SetData(SessionManager.SessionSlot, "wl");
            TPContext.Current.SetUser(new UserInfo { UserID = "1", UserName = "demo", DataSource = "acc059", IsLogin = true, LoginDate = new DateTime(2026, 12, 13), AccountantYear = 2026, PersonId = 5 });
            db = DBSessionFactory.getDBSession();
            // platform services no class of the program implements: the stand-in, not another test's fake or test class
            foreach (Type t in Answered)
                ServiceFactory.Register(t, ServiceStandIn.Create(t));
        }

        /// <summary>lanmeria.WL.&lt;service&gt;.&lt;method&gt; with its arguments, in the session of the test's user.</summary>
        private static string Rest(string method, string args)
        {
            // The body is form-encoded as Api=<escaped JSON> carrying MethodName and Args, with
            // IsFree=1 in the query string.
            string result = RestTests.Call("/tplus/api/rest?IsFree=1", "POST", "Api=" + Uri.EscapeDataString("{\"MethodName\":\"lanmeria.WL." + method + "\",\"Args\":" + args + "}"), session: "wl");
            // Resetting the slot after each call keeps later direct service calls in session wl,
            // whatever the handler left there.
            CallContext.SetData(SessionManager.SessionSlot, "wl");
            return result;
        }

        /// <summary>
        /// One voucher with one line for person 5 and one data row: 3 pieces at labour price 2 give
        /// amount 6. Several tests reuse it, some with the code or fields replaced.
        /// </summary>
        private const string Voucher = "{\"dto\":{\"Code\":\"V1\",\"VoucherDate\":\"2026-12-13\",\"Details\":[{\"Person\":{\"ID\":5},\"IdPerson\":5,\"PieceWageDate\":\"2026-12-13\",\"DataDetails\":[{\"IdPerson\":5,\"PieceQuantity\":3,\"LabourPrice\":2,\"Amount\":6}]}]}}";

        [Fact]
        public void J204_driver_wage_voucher_is_saved_with_its_rows()
        {
            // Answers start with the HTTP status, so a leading 200 means the call succeeded.
            Assert.StartsWith("200", Rest("LogisticsPieceWageSettleVoucher.Create", Voucher));
            // The logistics service stores its vouchers as type WL10 in the shared
            // PBC_PieceWageSettle table.
            Assert.Equal("WL10", db.findValue("select VoucherTypeCode from PBC_PieceWageSettle"));
            // each row keeps its voucher and its line, by the keys the program reads them with
            Assert.Equal(6.0, Convert.ToDouble(db.findValue("select d.Amount from WL_LogisticsPieceWageSettle_Data d join PBC_PieceWageSettle_b b on b.id=d.IdPieceWageSettleDetailDTO"
                + " join PBC_PieceWageSettle v on v.id=d.IdPieceWageSettleDTO and v.id=b.IdPieceWageSettleDTO where b.IdPerson=5")));
        }

        [Fact]
        public void J204_driver_wage_voucher_read_changed_and_saved_again_keeps_its_changed_and_new_lines()
        {
            Assert.StartsWith("200", Rest("LogisticsPieceWageSettleVoucher.Create", Voucher));
            // the voucher as read back: its line's date and its data row's quantity changed, a new line of person 6 with its data row
            string found = Rest("LogisticsPieceWageSettleVoucher.FindById", "{\"id\":\"1\"}");
            // FindById answers with a status prefix; the JSON starts at the first brace, and the
            // voucher is under Value.
            JObject dto = (JObject)JObject.Parse(found.Substring(found.IndexOf('{')))["Value"];
            dto["Details"][0]["PieceWageDate"] = "2026-12-10";
            dto["Details"][0]["DataDetails"][0]["PieceQuantity"] = 4;
            ((JArray)dto["Details"]).Add(JObject.Parse("{\"DTOStatus\":0,\"Person\":{\"ID\":6},\"IdPerson\":6,\"PieceWageDate\":\"2026-12-11\",\"DataDetails\":[{\"DTOStatus\":0,\"IdPerson\":6,\"PieceQuantity\":2,\"LabourPrice\":1.5,\"Amount\":3}]}"));
            // The voucher read back is sent whole, so its existing line and data row keep their
            // ids; the added line and data row go with DTOStatus 0 and no id.
            Assert.StartsWith("200", Rest("LogisticsPieceWageSettleVoucher.Update", "{\"dto\":" + dto.ToString(Newtonsoft.Json.Formatting.None) + "}"));
            // Lines are read in id order as person:date, and data rows as person:quantity joined
            // to their line by both line key and person. The result 5:4,6:2 shows the changed data
            // row was updated in place and the new pair was stored under voucher 1.
            Assert.Equal("5:2026-12-10,6:2026-12-11|5:4,6:2", db.findValue("select (select group_concat(IdPerson || ':' || substr(PieceWageDate,1,10)) from (select * from PBC_PieceWageSettle_b order by id))"
                + " || '|' || (select group_concat(d.IdPerson || ':' || cast(d.PieceQuantity as int)) from (select * from WL_LogisticsPieceWageSettle_Data order by id) d join PBC_PieceWageSettle_b b on b.id=d.IdPieceWageSettleDetailDTO and b.IdPerson=d.IdPerson where d.IdPieceWageSettleDTO=1)"));
        }

        [Fact]
        public void J078_new_voucher_of_the_service_has_the_defaults_of_its_BE()
        {
            // Seeds the module option and one period row before asking for a new voucher.
            db.executeNonQuery("insert into eap_accInformation (name, value, SysID) values ('WarehousingLogisticsWage', '1', 'SM'); insert into SM_Period (id, currentyear, currentperiod, begindate, enddate) values (1, 2026, 11, '2026-11-01', '2026-11-30')");
            // With null args the service returns a blank voucher carrying the BE's defaults,
            // checked here by type WL10 and the names 手工录入 and 未审.
            string dto = Rest("LogisticsPieceWageSettleVoucher.GetInstance", "{\"args\":null}");
            Assert.Contains("\"VoucherTypeCode\":\"WL10\"", dto);
            Assert.Contains("\"Name\":\"手工录入\"", dto);
            Assert.Contains("\"Name\":\"未审\"", dto);
            // saved as it came, with a line, and opened again: it keeps its source, piece type and wage period
            JObject v = (JObject)JObject.Parse(dto.Substring(dto.IndexOf('{')))["Value"];
            // The default voucher gets the lines of the Voucher constant and is created unchanged,
            // so the source, piece type and wage period stored are the defaults it came with.
            v["Details"] = JObject.Parse(Voucher)["dto"]["Details"];
            Assert.StartsWith("200", Rest("LogisticsPieceWageSettleVoucher.Create", "{\"dto\":" + v.ToString(Newtonsoft.Json.Formatting.None) + "}"));
            string found = Rest("LogisticsPieceWageSettleVoucher.FindById", "{\"id\":\"1\"}");
            JObject back = (JObject)JObject.Parse(found.Substring(found.IndexOf('{')))["Value"];
            // The three ids read back are compared as one space-separated string.
            Assert.Equal("93017 94011 94423", back.SelectToken("DataSource.Id") + " " + back.SelectToken("PieceType.Id") + " " + back.SelectToken("WagesPeriodNew.Id"));
        }

        [Fact]
        public void J078_voucher_saved_without_a_code_is_stored_with_the_next_code_of_its_type()
        {
            // An existing WL10 voucher numbered 0007 is in the table before the create.
            db.executeNonQuery("insert into PBC_PieceWageSettle (id, code, VoucherTypeCode) values (1, 'WL10-0007', 'WL10')");
            // With the Code member removed, the voucher is sent with no code, so the service takes
            // the next number of type WL10: 0007 becomes 0008 on the new row, id 2.
            Assert.StartsWith("200", Rest("LogisticsPieceWageSettleVoucher.Create", Voucher.Replace("\"Code\":\"V1\",", "")));
            Assert.Contains("\"Code\":\"WL10-0008\"", Rest("LogisticsPieceWageSettleVoucher.FindById", "{\"id\":\"2\"}"));
        }

        [Fact]
        public void J205_other_wage_voucher_is_saved_and_an_unaudited_one_cannot_be_unaudited()
        {
            // Same body as the WL10 voucher, but sent through the other-wage service, which stores
            // type WL20.
            Assert.StartsWith("200", Rest("OtherSpecialWageSettleVoucher.Create", Voucher));
            Assert.Equal("WL20", db.findValue("select VoucherTypeCode from PBC_PieceWageSettle"));
            // A freshly created voucher is not audited, so Unaudit answers with WL_Voucher_00004
            // instead of 200.
            Assert.Contains("WL_Voucher_00004", Rest("OtherSpecialWageSettleVoucher.Unaudit", "{\"dto\":{\"ID\":1,\"Code\":\"V1\"}}"));
            // the audit writes what it sets: the voucher keeps its type
            Assert.StartsWith("200", Rest("OtherSpecialWageSettleVoucher.Audit", "{\"dto\":{\"ID\":1,\"Code\":\"V1\"}}"));
            // After the audit, the row keeps its type, holds state 189, and names as auditor the
            // user name demo from the constructor's UserInfo.
            Assert.Equal("WL20 189 demo", db.findValue("select VoucherTypeCode || ' ' || VoucherState || ' ' || Auditor from PBC_PieceWageSettle"));
            // an unaudited one is changed and deleted: its person is one the user may see (no row rights stored)
            Assert.StartsWith("200", Rest("OtherSpecialWageSettleVoucher.Create", Voucher.Replace("V1", "V2")));
            db.executeNonQuery("insert into AA_Person (id, code, name) values (5, 'P05', '王五')");
            string v2 = "{\"dto\":{\"ID\":2,\"Code\":\"V2\",\"WageTotal\":7,\"ChangedProperties\":[\"WageTotal\"],\"Details\":[{\"ID\":2,\"Person\":{\"ID\":5},\"IdPerson\":5,\"DTOStatus\":1}]}}";
            Assert.StartsWith("200", Rest("OtherSpecialWageSettleVoucher.Update", v2));
            Assert.Equal(7.0, Convert.ToDouble(db.findValue("select WageTotal from PBC_PieceWageSettle where id=2")));
            // Delete takes the same body; afterwards no row with id 2 is left.
            Assert.StartsWith("200", Rest("OtherSpecialWageSettleVoucher.Delete", v2));
            Assert.Equal(0L, db.findValue("select count(*) from PBC_PieceWageSettle where id=2"));
        }

        [Fact]
        public void J204_J205_saved_vouchers_opened_again_keep_the_fields_set_on_their_data_rows()
        {
            Assert.StartsWith("200", Rest("LogisticsPieceWageSettleVoucher.Create", Voucher));
            // Inserting IdDepartment before PieceWageDate in the JSON gives the WL20 voucher's
            // line department 3.
            Assert.StartsWith("200", Rest("OtherSpecialWageSettleVoucher.Create", Voucher.Replace("V1", "V2").Replace("\"PieceWageDate\"", "\"IdDepartment\":3,\"PieceWageDate\"")));
            // WL10: the role type 056's BE sets; WL20: the source, the line's department and date 057's BP sets
            Func<string, string, JToken> row = (be, id) => { string s = Rest(be + ".FindById", "{\"id\":\"" + id + "\"}"); return JObject.Parse(s.Substring(s.IndexOf('{')))["Value"]["Details"][0]["DataDetails"][0]; };
            JToken wl10 = row("LogisticsPieceWageSettleVoucher", "1"), wl20 = row("OtherSpecialWageSettleVoucher", "2");
            // The date is formatted to year-month-day so the check does not depend on the time
            // part.
            Assert.Equal("94032 94042 3 2026-12-13", wl10.SelectToken("PieceWorkRoleType.Id") + " " + wl20.SelectToken("DataFrom.Id") + " " + wl20["IdDepartment"] + " " + ((DateTime)wl20["PieceWageDate"]).ToString("yyyy-MM-dd"));
            // WL20 imported (through the registry's service: over REST the untyped list arrives as JSON objects): a row with an inventory code takes the inventory's specification
            Assert.Empty(ImportWL20("V3", false));
            JToken wl20i = row("OtherSpecialWageSettleVoucher", "3");
            // Inventory code I09 resolved to id 9, and its specification BC-200 was copied onto
            // the data row.
            Assert.Equal("9 BC-200", wl20i["IdInventory"] + " " + wl20i["Specification"]);
        }

        // J205: WL20 numbered automatically (isautocreate 1) and the import asking for new codes: the imported code gives way to the type's next one
        [Fact]
        public void J205_an_import_asking_for_new_codes_numbers_the_voucher_when_its_type_numbers_automatically()
        {
            // WL20 is switched to automatic numbering before the import asks for a new code.
            db.executeNonQuery("update SM_VoucherType set isautocreate=1 where code='WL20'");
            Assert.Empty(ImportWL20("WL20-I09", true));
            // With no earlier WL20 voucher, the imported code WL20-I09 is replaced by the type's
            // first number, 0001.
            Assert.Equal("WL20-0001", db.findValue("select code from PBC_PieceWageSettle"));
        }

        /// <summary>One WL20 voucher imported as the import tool hands it over (period 2026.12, 按件, a row of P05 with inventory I09): its errors</summary>
        private Dictionary<string, object> ImportWL20(string code, bool autoNewCode)
        {
            // Seeds what the import resolves by name or code: business type 配送, the period, person
            // P05 in department 3, and inventory I09 with its specification.
            db.executeNonQuery("insert into eap_enum (id, enumType, code, name) values ('bt', 'WL_BusinessType', '01', '配送');"
                + "insert into SM_Period (id, currentyear, currentperiod, begindate, enddate) values (1, 2026, 12, '2026-12-01', '2026-12-31'); insert into AA_Person (id, code, name, iddepartment) values (5, 'P05', '王五', 3);"
                + "insert into AA_Inventory (id, code, name, Specification, IsUseSettlePieceWage, idunit) values (9, 'I09', '冰柜', 'BC-200', 1, 1)");
            // The header references carry names only, not ids, for the import to resolve.
            LogisticsPieceWageSettleVoucherDTO imported = new LogisticsPieceWageSettleVoucherDTO { Code = code, VoucherDate = new DateTime(2026, 12, 13), WagesPeriodNew = new EnumItem { Name = "2026.12" }, PieceType = new EnumItem { Name = "按件" } };
            // Dynamic fields tell the import whether to take a new code, that the voucher is new,
            // and which code it was imported under.
            imported.SetDynamicFieldValue("IsAutoNewCode", autoNewCode); imported.SetDynamicFieldValue("IsNewInsert", true); imported.SetDynamicFieldValue("ImportVoucherCode", code);
            // The row goes into ImportDataDetails rather than Details: 2 pieces for amount 4.
            imported.ImportDataDetails.Add(new LogisticsPieceWageSettleVoucherDataDetailDTO { BusinessType = new EnumItem { Name = "配送" }, Person = new PersonDTO { Code = "P05" }, Inventory = new InventoryDTO { Code = "I09" }, PieceWageDate = new DateTime(2026, 12, 13), PieceQuantity = 2, Amount = 4 });
            // Called through the service registry, not REST; the context names type WL20 both as
            // VoucherInfo and as a code.
            return ServiceFactory.getService<IOtherSpecialWageSettleVoucher>().ImportVoucher(new List<Ufida.T.EAP.Domains.DTO> { imported }, new Dictionary<string, object> { { "voucherInfo", new VoucherInfo { Name = "WL20" } }, { "voucherTypeCode", "WL20" } });
        }

        [Fact]
        public void J205_an_audited_other_wage_voucher_is_kept_from_change_and_delete_only_when_its_type_needs_approval()
        {
            Assert.StartsWith("200", Rest("OtherSpecialWageSettleVoucher.Create", Voucher));
            // The voucher is audited first; only then is its type switched to need approval.
            Assert.StartsWith("200", Rest("OtherSpecialWageSettleVoucher.Audit", "{\"dto\":{\"ID\":1,\"Code\":\"V1\"}}"));
            db.executeNonQuery("insert into AA_Person (id, code, name) values (5, 'P05', '王五')");
            db.executeNonQuery("update SM_VoucherType set IsNeedAudit=1 where code='WL20'");
            string v1 = "{\"dto\":{\"ID\":1,\"Code\":\"V1\",\"WageTotal\":7,\"ChangedProperties\":[\"WageTotal\"],\"Details\":[{\"ID\":1,\"Person\":{\"ID\":5},\"IdPerson\":5,\"DTOStatus\":1}]}}";
            // With IsNeedAudit 1, an audited voucher refuses both update and delete with
            // WL_Voucher_00001.
            Assert.Contains("WL_Voucher_00001", Rest("OtherSpecialWageSettleVoucher.Update", v1));
            Assert.Contains("WL_Voucher_00001", Rest("OtherSpecialWageSettleVoucher.Delete", v1));
            // The row is still there and its total is not 7, so neither refused call wrote
            // anything.
            Assert.Equal(1L, db.findValue("select count(*) from PBC_PieceWageSettle where id=1 and WageTotal is not 7"));
            // a type that needs no approval: the audited voucher is changed
            db.executeNonQuery("update SM_VoucherType set IsNeedAudit=0");
            Assert.StartsWith("200", Rest("OtherSpecialWageSettleVoucher.Update", v1));
            Assert.Equal(7.0, Convert.ToDouble(db.findValue("select WageTotal from PBC_PieceWageSettle where id=1")));
        }

        [Fact]
        public void J205_a_copy_of_an_other_wage_voucher_changed_or_deleted_since_it_was_read_is_refused()
        {
            db.executeNonQuery("insert into AA_Person (id, code, name) values (5, 'P05', '王五')");
            Assert.StartsWith("200", Rest("OtherSpecialWageSettleVoucher.Create", Voucher));
            // read fetches the voucher again and returns it as an update body with WageTotal set
            // to the given total.
            Func<decimal, string> read = total => { string s = Rest("OtherSpecialWageSettleVoucher.FindById", "{\"id\":\"1\"}"); JObject v = (JObject)JObject.Parse(s.Substring(s.IndexOf('{')))["Value"]; v["WageTotal"] = total; return "{\"dto\":" + v.ToString(Newtonsoft.Json.Formatting.None) + "}"; };
            // Both copies are read before either is saved, so both carry the row as it stood after
            // the create.
            string mine = read(14), theirs = read(15);
            Assert.StartsWith("200", Rest("OtherSpecialWageSettleVoucher.Update", mine));
            // the other copy's update and audit are refused; once the voucher is deleted, its update too
            Assert.Contains("WL_UA_00001", Rest("OtherSpecialWageSettleVoucher.Update", theirs));
            Assert.Contains("WL_UA_00001", Rest("OtherSpecialWageSettleVoucher.Audit", theirs));
            // Total 14 from the first copy, and state 181 rather than the 189 an audit writes,
            // show the refused calls changed nothing.
            Assert.Equal("14 181", db.findValue("select cast(WageTotal as int) || ' ' || VoucherState from PBC_PieceWageSettle"));
            // A copy read now is current, so the delete with it succeeds; the later update with it
            // is refused because the row is gone.
            string last = read(16);
            Assert.StartsWith("200", Rest("OtherSpecialWageSettleVoucher.Delete", last));
            Assert.Contains("WL_UA_00001", Rest("OtherSpecialWageSettleVoucher.Update", last));
            Assert.Equal(0L, db.findValue("select count(*) from PBC_PieceWageSettle"));
        }

        [Fact]
        public void J206_rules_and_prices_are_kept_a_rule_needs_a_multiplier_free_items_are_checked()
        {
            // A driver rule without SignedQuantityMultiplier is refused with _00028; the same rule
            // with 1.5 is saved.
            Assert.Contains("WL_DriverSalaryAccountingRuleSetting_00028", Rest("DriverSalaryAccountingRuleSetting.Save", "{\"rddetailDTO\":{\"IdDriver\":5}}"));
            Assert.StartsWith("200", Rest("DriverSalaryAccountingRuleSetting.Save", "{\"rddetailDTO\":{\"IdDriver\":5,\"SignedQuantityMultiplier\":1.5}}"));
            Assert.StartsWith("200", Rest("WarehousingLogisticsPriceSetting.Save", "{\"rddetailDTO\":{\"LabourPrice\":2.5}}"));
            // Reads driver 5's stored multiplier and the price together as one string.
            Assert.Equal("1.5 2.5", db.findValue("select (select SignedQuantityMultiplier from WL_DriverSalaryAccountingRuleSetting where IdDriver=5) || ' ' || (select LabourPrice from WL_WarehousingLogisticsPriceSetting)"));
            // Seeds enum FreeItem8 with the item 红 and marks that item available for inventory 7.
            db.executeNonQuery("insert into eap_enum (id, enumType, code, name) values ('e8', 'FreeItem8', '01', 'FreeItem8'); insert into eap_EnumItem (id, idEnum, name) values ('i1', 'e8', '红'); insert into AA_EnumFreeItemsAvailable values ('7', 'i1')");
            // The answer is compared in full: status 200, a space, then the JSON; 红 is found and 蓝
            // is not.
            Assert.Equal("200 {\"Value\":true}", Rest("WLCommon.IsFreeItemNameExist", "{\"idInventory\":\"7\",\"freeitemValue\":\"红\",\"freeitemName\":\"FreeItem8\"}"));
            Assert.Equal("200 {\"Value\":false}", Rest("WLCommon.IsFreeItemNameExist", "{\"idInventory\":\"7\",\"freeitemValue\":\"蓝\",\"freeitemName\":\"FreeItem8\"}"));
        }

        [Fact]
        public void J206_a_price_for_an_inventory_with_piece_unit_02_keeps_its_sale_unit()
        {
            // Inventory 5 has main unit 1 (台), sale unit 2 (箱) and idDriverPieceUnit 94062.
            db.executeNonQuery("insert into AA_Unit (id, code, name) values (1, 'U1', '台'), (2, 'U2', '箱');"
                + "insert into AA_Inventory (id, code, name, idDriverPieceUnit, idunit, idUnitBySale) values (5, 'I05', '冰柜', '94062', 1, 2)");
            Assert.StartsWith("200", Rest("WarehousingLogisticsPriceSetting.Save", "{\"rddetailDTO\":{\"IdInventory\":5,\"LabourPrice\":6.5}}"));
            // Substring(4) skips the three-digit status and the space after it.
            JToken found = JObject.Parse(Rest("WarehousingLogisticsPriceSetting.FindById", "{\"id\":\"1\"}").Substring(4))["Value"];
            // The saved price takes the sale unit 2, named 箱, not the main unit 1.
            Assert.Equal("2 箱", found["IdUnit"] + " " + found["Unit"]["Name"]);
        }

        [Fact]
        public void J206_a_batch_for_two_inventories_makes_two_numbered_prices_and_a_price_keeps_its_department_and_memo()
        {
            // the batch's prices are made in the account's voucher state 00 (181)
            db.executeNonQuery("insert into AA_Unit (id, code, name) values (1, 'U1', '台'), (2, 'U2', '箱');"
                + "insert into AA_Inventory (id, code, name, idunit) values (5, 'I05', '冰柜', 1), (6, 'I06', '冷柜', 2)");
            // weiDuList gives the inventories as a comma-separated list, and one price is made for
            // each.
            Assert.StartsWith("200", Rest("WarehousingLogisticsPriceSetting.BatchInsert", "{\"weiDuList\":{\"IdInventory\":\"5,6\"}}"));
            // Each price row reads inventory:unit:identify code. 5:1:1 and 6:2:2 show each price
            // takes its inventory's main unit and the codes run 1 then 2; the serial number table
            // then holds 2.
            Assert.Equal("5:1:1 6:2:2 2", db.findValue("select (select group_concat(IdInventory || ':' || IdUnit || ':' || IdentifyCode, ' ') from (select * from WL_WarehousingLogisticsPriceSetting order by id))"
                + " || ' ' || (select Number from PBC_SerialNumber where TableName='WL_WarehousingLogisticsPriceSetting' and ColumnName='IdentifyCode')"));
            // A third price (id 3) for inventory 5 with a department and memo, read back by id.
            Assert.StartsWith("200", Rest("WarehousingLogisticsPriceSetting.Save", "{\"rddetailDTO\":{\"IdInventory\":5,\"LabourPrice\":6.5,\"IdDepartment\":3,\"Memo\":\"部门价\"}}"));
            JToken found = JObject.Parse(Rest("WarehousingLogisticsPriceSetting.FindById", "{\"id\":\"3\"}").Substring(4))["Value"];
            Assert.Equal("3 部门价", found["IdDepartment"] + " " + found["Memo"]);
        }

        /// <summary>Runs a with the TMS stand-in serving folder (data/059/tms) where the setting TmsServer points.</summary>
        private static void WithTms(string folder, Action<TmsStandIn> a)
        {
            // The server is disposed when the action ends, after the environment variable has been
            // cleared.
            using (TmsStandIn tms = new TmsStandIn(folder, 0))
            {
                // the first web request reads the network settings: outside the in-process REST request, which has no site to read them in
                try { new System.Net.WebClient().DownloadData("http://127.0.0.1:" + tms.Port + "/"); } catch (System.Net.WebException) { }
                // The warm-up request is removed from the log, so Requests[0] is the first service
                // call.
                tms.Requests.Clear();
                // The services find the TMS address in TPLUS_TmsServer; the finally block clears
                // it even if the action fails.
                Environment.SetEnvironmentVariable("TPLUS_TmsServer", "http://127.0.0.1:" + tms.Port + "/");
                try { a(tms); }
                finally { Environment.SetEnvironmentVariable("TPLUS_TmsServer", null); }
            }
        }

        [Fact]
        public void J208_TMS_pull_reads_the_TMS_rows_a_voucher_made_of_them_keeps_its_data_row_fields_and_the_state_push_hands_back_its_answer()
        {
            // Serves the prepared answer files in data/059/tms under the test output folder.
            WithTms(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data/059/tms"), tms =>
            {
                // product 5 settles piece wages (by its main unit), person 7 drives, a rule and a price pay signed deliveries: row 11 comes back; the one without employee is reported
                db.executeNonQuery("insert into AA_Inventory (id, code, name, Specification, IsUseSettlePieceWage, idDriverPieceUnit, idunit) values (5, 'I05', '冰柜', 'BC-200', 1, '94061', 1);"
                    + "insert into AA_Person (id, code, name, iddepartment) values (7, 'P07', '王芳', 1); insert into AA_Partner (id, code, name) values (21, 'C21', '客户'); insert into SM_VoucherType (id, code, name) values (1, 'SA01', '销货单');"
                    + "insert into WL_DriverSalaryAccountingRuleSetting (id, LogisticsStatus, SignedQuantityMultiplier) values (1, '94051', 1.5); insert into WL_WarehousingLogisticsPriceSetting (id, LabourPrice) values (1, 2)");
                // Pulls the TMS rows of one sales voucher code.
                string pulled = Rest("TMSApi.GetLogisticsPieceDetail", "{\"param\":{\"refVoucherCode\":\"SA-2026-0012\"}}");
                Assert.StartsWith("200 {\"Value\":[{\"IdTms\":11,", pulled);
                // Row 12 is left out and logged instead, as the second log check below shows.
                Assert.DoesNotContain("\"IdTms\":12", pulled);
                Assert.Contains("\"PersonName\":\"王芳\"", pulled);
                Assert.Contains("\"InventoryName\":\"冰柜\",\"InventoryCode\":\"I05\",\"InventorySpecification\":\"BC-200\"", pulled);
                // The signed quantity comes back as 10.0, both in base unit 1 and in unit 1.
                Assert.Contains("\"SignedBaseQuantity\":10.0,\"SignedBaseIdUnit\":1,", pulled);
                Assert.Contains("\"SignedIdUnit1\":1,\"SignedQuantity1\":10.0,", pulled);
                Assert.StartsWith("POST /tms/distribution/getDistributionPieceworkDetail {", tms.Requests[0]);
                Assert.Contains("\"refVoucherCode\":\"SA-2026-0012\"", tms.Requests[0]);
                // One log entry records that 2 TMS rows were fetched, the left-out one included.
                Assert.Equal(1L, db.findValue("select count(*) from WL_Operation_Logs where LogContent like '%获取TMS司机核算数据共2条%'"));
                Assert.Equal(1L, db.findValue("select count(*) from WL_Operation_Logs where LogContent like '%PS-0012%无送货产品或无员工%'"));
                // the voucher made from row 11, saved as the voucher page saves it and opened again, keeps the data-row fields the conversion set
                string made = Rest("TMSApi.ConvertFromTmsSourceDataDetailIds", "{\"dto\":{\"Code\":\"V1\",\"VoucherDate\":\"2026-12-13\"},\"selectSourceIds\":[\"11\"]}");
                Assert.StartsWith("200", Rest("LogisticsPieceWageSettleVoucher.Create", "{\"dto\":" + JObject.Parse(made.Substring(4))["Value"].ToString(Newtonsoft.Json.Formatting.None) + "}"));
                string read = Rest("LogisticsPieceWageSettleVoucher.FindById", "{\"id\":\"1\"}");
                JToken row = JObject.Parse(read.Substring(4))["Value"]["Details"][0]["DataDetails"][0];
                // The data row keeps TMS id 11, source type 1, the source code and detail id 121,
                // the source date, and logistics status 94051. It also keeps signed quantity 10,
                // abnormal 0, the count formula 签收数量*1.5 built from the rule's multiplier, and the
                // specification.
                Assert.Equal("11 1 SA-2026-0012 121 2026-12-10 94051 10 0 签收数量*1.5 BC-200", string.Join(" ", row["IdTMS"], row["IdSourceVoucherType"], row["SourceVoucherCode"], row["SourceVoucherDetailId"],
                    ((DateTime)row["SourceVoucherDate"]).ToString("yyyy-MM-dd"), row.SelectToken("LogisticsStatus.Id"), (decimal?)row["SignedQuantity"], (decimal?)row["AbnormalSignedQuantity"], row["CountWeight"], row["Specification"]));
                // Pushes an accounted state for rows 11 and 12; the answer for 12 is NOT_FOUND,
                // and the request sent to TMS carries both ids.
                string pushed = Rest("TMSApi.UpdateLogisticsPieceState", "{\"param\":{\"salaryAccountingStatusEnum\":\"ACCOUNTED\",\"ids\":[11,12]}}");
                Assert.Contains("\"id\":12,\"success\":false,\"errorCode\":\"NOT_FOUND\"", pushed);
                Assert.Contains("\"ids\":[11,12]", tms.Requests[1]);
            });
        }

        [Fact]
        public void J208_a_price_of_an_inventory_class_and_customer_class_prices_in_the_budget_only_rows_of_those_classes()
        {
            // products 5 (class 1) and 6 (class 2), customers 21 (class 1) and 22 (class 2); a rule pays signed deliveries, the only price is for class 1's products and customers
            db.executeNonQuery("insert into AA_Inventory (id, code, name, IsUseSettlePieceWage, idDriverPieceUnit, idunit, idinventoryclass) values (5, 'I05', '冰柜', 1, '94061', 1, 1), (6, 'I06', '冷柜', 1, '94061', 1, 2);"
                + "insert into AA_Person (id, code, name, iddepartment) values (7, 'P07', '王芳', 1); insert into AA_Partner (id, code, name, idpartnerclass) values (21, 'C21', '客户', 1), (22, 'C22', '客户二', 2);"
                + "insert into SM_VoucherType (id, code, name) values (1, 'SA01', '销货单');"
                + "insert into WL_DriverSalaryAccountingRuleSetting (id, LogisticsStatus, SignedQuantityMultiplier) values (1, '94051', 1); insert into WL_WarehousingLogisticsPriceSetting (id, LabourPrice, IdInventoryClass, IdCustomerClass) values (1, 2, 1, 1)");
            // budget sends one signed TMS row for employee 7, with the given product and customer,
            // as a JSON string inside budgetDataStr. The answer's payload is escaped JSON, hence
            // the escaped quotes in the checks.
            Func<int, int, string> budget = (product, customer) => Rest("TMSApi.BudgetLogisticsSalaryByTmsData", new JObject { ["budgetDataStr"] = "{\"success\":true,\"data\":[{\"id\":41,\"employeeId\":7,\"productId\":" + product + ",\"custVendorId\":" + customer
                + ",\"refBoName\":\"SA01\",\"refVoucherCode\":\"SA-41\",\"signedDate\":\"2026-12-12T00:00:00\",\"baseUomId\":1,\"baseQty\":10,\"baseSignedQty\":10,\"transUomId\":1,\"signedQty\":10,\"logisticsStatusEnum\":\"SIGNED\"}]}" }.ToString(Newtonsoft.Json.Formatting.None));
            // Product 5 and customer 21 are both in class 1, matching the only price, so it is
            // found at 2.0.
            Assert.Contains("\\\"LabourPrice\\\":2.0,", budget(5, 21));
            // Product 6 is in class 2, so no price applies and the answer reports that row 1 got
            // no price.
            Assert.Contains("第1行未取到工价", budget(6, 21));
            // Customer 22 is in class 2, so the same message comes back.
            Assert.Contains("第1行未取到工价", budget(5, 22));
        }

        [Fact]
        public void J208_a_budget_row_without_a_customer_or_with_two_units_besides_its_base_unit_is_priced()
        {
            // The only price names inventory class 1 and no customer class.
            db.executeNonQuery("insert into AA_Inventory (id, code, name, IsUseSettlePieceWage, idDriverPieceUnit, idunit, idinventoryclass) values (5, 'I05', '冰柜', 1, '94061', 1, 1);"
                + "insert into AA_Person (id, code, name, iddepartment) values (7, 'P07', '王芳', 1); insert into AA_Partner (id, code, name) values (21, 'C21', '客户'); insert into SM_VoucherType (id, code, name) values (1, 'SA01', '销货单');"
                + "insert into WL_DriverSalaryAccountingRuleSetting (id, LogisticsStatus, SignedQuantityMultiplier) values (1, '94051', 1); insert into WL_WarehousingLogisticsPriceSetting (id, LabourPrice, IdInventoryClass) values (1, 2, 1)");
            // fields is spliced in before refBoName, so each call can vary the customer and the
            // units.
            Func<string, string> budget = fields => Rest("TMSApi.BudgetLogisticsSalaryByTmsData", new JObject { ["budgetDataStr"] = "{\"success\":true,\"data\":[{\"id\":41,\"employeeId\":7,\"productId\":5," + fields
                + "\"refBoName\":\"SA01\",\"refVoucherCode\":\"SA-41\",\"signedDate\":\"2026-12-12T00:00:00\",\"baseUomId\":1,\"baseQty\":10,\"baseSignedQty\":10,\"signedQty\":10,\"logisticsStatusEnum\":\"SIGNED\"}]}" }.ToString(Newtonsoft.Json.Formatting.None));
            // A row with no custVendorId at all is still priced at 2.0.
            Assert.Contains("\\\"LabourPrice\\\":2.0,", budget("\"transUomId\":1,"));
            // Customer 21 with transaction unit 2 and a second unit 3, besides base unit 1, is
            // priced at 2.0 as well.
            Assert.Contains("\\\"LabourPrice\\\":2.0,", budget("\"custVendorId\":21,\"transUomId\":2,\"trans2UomId\":3,\"signed2Qty\":10,"));
        }

        [Fact]
        public void J208_TMS_pull_without_an_answer_ends_in_WL_TMSInfo_00001_and_logs_the_request()
        {
            // The server is pointed at the temp folder instead of data/059/tms, so the pull gets
            // none of the prepared answers.
            WithTms(Path.GetTempPath(), tms =>
            {
                // The pull ends in WL_TMSInfo_00001; the request is logged as Info with its path
                // and voucher code, and an Error entry is written too.
                Assert.Contains("WL_TMSInfo_00001", Rest("TMSApi.GetLogisticsPieceDetail", "{\"param\":{\"refVoucherCode\":\"SA-9\"}}"));
                Assert.Equal(1L, db.findValue("select count(*) from WL_Operation_Logs where LogAction='Info' and LogContent like '%getDistributionPieceworkDetail%SA-9%'"));
                Assert.Equal("Error", db.findValue("select LogAction from WL_Operation_Logs where LogAction='Error'"));
            });
        }

        [Fact]
        public void J210_WeChat_month_query_sums_piece_wages_and_penalties()
        {
            // the piece rows of a voucher saved as J204 saves it (its period and audit given here), and a penalty row of its line
            Assert.StartsWith("200", Rest("LogisticsPieceWageSettleVoucher.Create", Voucher));
            // the module is on from the account's first period of the login year (its enable period)
            db.executeNonQuery("insert into eap_accInformation (name, value) values ('WarehousingLogisticsWage', '1');"
                + "insert into SM_Period (id, currentyear, currentperiod, begindate, enddate) values (1, 2026, 1, '2026-01-01', '2026-12-31');"
                + "update PBC_PieceWageSettle set WagesYear=2026, WagesMonth=12, VoucherState=189;"
                + "insert into eap_EnumItem (id, name) values ('p', '迟到'); insert into WL_LogisticsPieceWageSettle_Data (IdPieceWageSettleDTO, IdPieceWageSettleDetailDTO, IdPerson, PieceQuantity, Amount, BusinessType) values (1, 1, 5, 0, -5, 'p');"
                + "insert into AA_Person (id, code, name) values (5, 'P05', '王五')");
            // Param is itself a JSON string holding the search date.
            string answer = Rest("MBWLWeiXin.QueryWLDetail", "{\"Param\":\"{\\\"SearchDate\\\":\\\"2026-12-01\\\"}\"}");
            Assert.Contains("\"SalaryDate\":\"2026-12-13", answer);
            Assert.Contains("\"ItemName\":\"计件数量\",\"ItemValue\":\"3\"", answer);
            Assert.Contains("\"ItemName\":\"奖罚类型\",\"ItemValue\":\"迟到\"", answer);
            // The wage total of 1 is the piece amount 6 plus the penalty of -5.
            Assert.Contains("\"ItemName\":\"工资合计\",\"ItemValue\":\"1\"", answer);
            // a disabled employee is refused (1006)
            db.executeNonQuery("update AA_Person set disabled=1 where id=5");
            // Once person 5 is disabled, the query answers with Code 1006.
            Assert.Contains("\"Code\":1006", Rest("MBWLWeiXin.QueryWLDetail", "{\"Param\":\"{\\\"SearchDate\\\":\\\"2026-12-01\\\"}\"}"));
        }

        [Fact]
        public void J211_wage_sum_report_runs_with_voucher_type_names_as_codes()
        {
            db.executeNonQuery("insert into PBC_PieceWageSettle (id, code, VoucherTypeCode) values (1, 'A', 'WL10'), (2, 'B', 'WL20')");
            // The filter names the type 司机工资核算单 rather than a code, yet only row A, of type WL10,
            // comes back.
            ReportQueryResult result = ReportEngine.Execute(new ReportQueryContext { ReportName = "WL_WarehousingLogisticsWageSumRpt", SqlResult = new ReportSqlResult
                { SelectSql = "PieceWageSettle.code", JoinSql = " from PBC_PieceWageSettle PieceWageSettle", WhereSql = " where PieceWageSettle.VoucherTypeCode in ('司机工资核算单')" } });
            Assert.Equal("A", result.Data.Rows[0][0]);
            Assert.Equal(1, result.Data.Rows.Count);
        }

        [Fact]
        public void J203_wage_sum_report_groups_when_its_definition_is_a_crosstab()
        {
            db.executeNonQuery("insert into PBC_PieceWageSettle (id, code, VoucherTypeCode) values (1, 'A', 'WL10'), (2, 'B', 'WL10'), (3, 'C', 'WL20')");
            // rows runs the report with the given report type and counts the result rows.
            Func<Ufida.T.EAP.ReportModel.ReportType, int> rows = type => ReportEngine.Execute(new ReportQueryContext { ReportName = "WL_WarehousingLogisticsWageSumRpt", ReportType = type, SqlResult = new ReportSqlResult
                { SelectSql = "PieceWageSettle.VoucherTypeCode, count(*)", JoinSql = " from PBC_PieceWageSettle PieceWageSettle", WhereSql = " where 1=1", GroupBySql = "PieceWageSettle.VoucherTypeCode" } }).Data.Rows.Count;
            // As a crosstab the grouping applies, and WL10 and WL20 give 2 rows; as a list, the
            // result has one row.
            Assert.Equal(2, rows(Ufida.T.EAP.ReportModel.ReportType.Crosstab));
            Assert.Equal(1, rows(Ufida.T.EAP.ReportModel.ReportType.List));
        }

        [Fact]
        public void J211_wage_reports_listed_in_an_order_run_in_that_order()
        {
            db.executeNonQuery("insert into PBC_PieceWageSettle (id, code, VoucherTypeCode) values (1, 'B', 'WL10'), (2, 'A', 'WL10')");
            // Rows are inserted as B then A, so A coming first shows each report applied
            // OrderBySql.
            foreach (string report in new[] { "WL_WarehousingLogisticsWageSumRpt", "WL_WarehousingLogisticsWageDetailRpt" })
                Assert.Equal("A", ReportEngine.Execute(new ReportQueryContext { ReportName = report, ReportType = Ufida.T.EAP.ReportModel.ReportType.List, SqlResult = new ReportSqlResult
                    { SelectSql = "PieceWageSettle.code", JoinSql = " from PBC_PieceWageSettle PieceWageSettle", WhereSql = " where 1=1", OrderBySql = " order by PieceWageSettle.code" } }).Data.Rows[0][0]);
        }

        [Fact]
        public void J208_an_inventory_or_customer_price_saved_after_its_class_price_prices_the_budget_row()
        {
            // products 5 (class 1) and 6 (class 2), customers 21 (class 1) and 22 (class 2); each class's price is saved before the own price of its product or customer
            db.executeNonQuery("insert into AA_Inventory (id, code, name, IsUseSettlePieceWage, idDriverPieceUnit, idunit, idinventoryclass) values (5, 'I05', '冰柜', 1, '94061', 1, 1), (6, 'I06', '冷柜', 1, '94061', 1, 2);"
                + "insert into AA_Person (id, code, name, iddepartment) values (7, 'P07', '王芳', 1); insert into AA_Partner (id, code, name, idpartnerclass) values (21, 'C21', '客户', 1), (22, 'C22', '客户二', 2);"
                + "insert into SM_VoucherType (id, code, name) values (1, 'SA01', '销货单');"
                + "insert into WL_DriverSalaryAccountingRuleSetting (id, LogisticsStatus, SignedQuantityMultiplier) values (1, '94051', 1);"
                + "insert into WL_WarehousingLogisticsPriceSetting (id, LabourPrice, IdInventoryClass, IdInventory, IdCustomerClass, IdCustomer) values (1, 4.20, 1, null, null, null), (2, 5.46, null, 5, null, null), (3, 4.31, null, null, 1, null), (4, 4.61, null, null, null, 21)");
            // Prices are 4.20 for inventory class 1, 5.46 for inventory 5, 4.31 for customer class
            // 1 and 4.61 for customer 21, saved in that order.
            Func<int, int, string> budget = (product, customer) => Rest("TMSApi.BudgetLogisticsSalaryByTmsData", new JObject { ["budgetDataStr"] = "{\"success\":true,\"data\":[{\"id\":41,\"employeeId\":7,\"productId\":" + product + ",\"custVendorId\":" + customer
                + ",\"refBoName\":\"SA01\",\"refVoucherCode\":\"SA-41\",\"signedDate\":\"2026-12-12T00:00:00\",\"baseUomId\":1,\"baseQty\":10,\"baseSignedQty\":10,\"transUomId\":1,\"signedQty\":10,\"logisticsStatusEnum\":\"SIGNED\"}]}" }.ToString(Newtonsoft.Json.Formatting.None));
            // Product 5 with customer 22 (class 2): the inventory's own price 5.46 is used, not
            // its class price 4.20.
            Assert.Contains("\\\"LabourPrice\\\":5.46,", budget(5, 22));
            // Product 6 (class 2) with customer 21: the customer's own price 4.61 is used, not the
            // customer class price 4.31.
            Assert.Contains("\\\"LabourPrice\\\":4.61,", budget(6, 21));
        }
    }
}
