using System;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;
using Ufida.T.PR.BP;
using Ufida.T.PR.DTO;
using Ufida.T.PR.DTO.Sale;
using Ufida.T.RE.DTO;

namespace Ufida.T.Examples
{
    /// <summary>
    /// 030: a promotion voucher created and audited through its BP (J079); the gift promotions a sales order
    /// line meets (J081); a whole-receipt gift promotion applied to a POS receipt (J082).
    /// Input: create &lt;voucher type PR0501..PR0511&gt; &lt;begin yyyy-MM-dd&gt; &lt;end yyyy-MM-dd&gt; [&lt;voucher name, e.g. SingleDiscount&gt;] (then closed and reopened)
    ///      | gift &lt;customer&gt; &lt;inventory&gt; &lt;unit&gt; &lt;quantity&gt; | pos &lt;quantity&gt; &lt;amount to meet&gt;
    /// </summary>
    public static class Example030
    {
        public static void Run(string[] input)
        {
            TPContext.Current.SetUser(new UserInfo { UserID = "1", DataSource = "DS030", IsLogin = true, LoginDate = new DateTime(2026, 12, 13), AccountantYear = 2026 });
            DBSession db = DBSessionFactory.getDBSession();
            // the account's calendar, promotions and members enabled in 2026, as 034's example has it
            Example034.Calendar(db, "Promotion", "Member");
            // the signed-in user of the account (the user service reads him from eap_user)
            if (db.getCount("eap_user", "id='1'") == 0) db.executeNonQuery("insert into eap_user (id, code, name) values ('1', 'demo', 'demo')");
            // the account's default member type (every promotion but the member ones gets it)
            if (db.getCount("AA_DR_MemberType", "id=1") == 0) db.executeNonQuery("insert into AA_DR_MemberType (id, code, name) values (1, '01', '普通会员')");
            if (db.getCount("AA_DR_Store", "id=1") == 0) db.executeNonQuery("insert into AA_DR_Store (id, code, name) values (1, 'S01', '总店')");
            db.executeNonQuery("delete from AA_Inventory; insert into AA_Inventory (id, code, name) values (5, 'I05', '可乐'); insert into AA_Inventory (id, code, name) values (6, 'I06', '纸杯');");
            SalesPromotionBP bp = new SalesPromotionBP();
            if (input[0] == "gift")
            {
                // an audited single-item gift promotion (type 2104) for customer 7: buy 10 of inventory 5, get 1 of inventory 6
                db.executeNonQuery("delete from PR_SalesPromotion where id=10; insert into PR_SalesPromotion (id, code, promotiontype, voucherstate, begindate, enddate, ts, ismemberintegral, IsMultipleGift, AboveDiscountEffect, promotionObject, PromotionDetails) values (10, 'PR-SG1', '2104', '189', '2026-12-01', '2026-12-31', X'0001', 0, 0, 0, '1625', '买10送1');"
                    + "delete from PR_SalesPromotion_Customer where id=10; insert into PR_SalesPromotion_Customer (id, idSalesPromotionDTO, idCustomer) values (10, 10, 7);"
                    + "delete from PR_SalesPromotion_b where id=11; insert into PR_SalesPromotion_b (id, idSalesPromotionDTO, idinventory, idunit, quantitymeet, giftitem) values (11, 10, 5, 1, 10, 1);"
                    + "delete from PR_SalesPromotion_Mult where id=12; insert into PR_SalesPromotion_Mult (id, idSalesPromotionDetailDTO, idinventory, idunit, retailprice) values (12, 11, 6, 1, 3.5);");
                PromotionRequestInfo request = new PromotionRequestInfo { Idcustomer = input[1], VoucherDate = new DateTime(2026, 12, 13) };
                request.PromotionRequestDetailList.Add(new PromotionRequestDetailInfo { IdInventory = input[2], Idunit = input[3], Quantity = decimal.Parse(input[4]), Amount = decimal.Parse(input[4]) * 2, DiscountRate = 1, InventoryKey = "row1" });
                PromotionResponseInfo response = bp.GetSaleFullGiftInfos(request);
                Console.WriteLine("J081 gift promotions: " + response.Details.Count);
                foreach (Ufida.T.PR.DTO.Sale.SolutionDTO s in response.Details)
                    Console.WriteLine("J081 " + s.Code + " " + s.PromotionTypeName + " meet " + s.QuantityMeet + " gift " + s.Gifts[0].IdInventory + " x " + s.GiftQuantity + " rows " + string.Join(",", s.RequestInventoryKeyList));
                return;
            }
            if (input[0] == "pos")
            {
                // POS: a receipt of <qty> x inventory 5 at 2.00 and one inventory 6 (3.50); a whole-receipt gift
                // promotion (1621): from <amount> on, one inventory 6 is given
                decimal qty = decimal.Parse(input[1]);
                RetailDTO retail = new RetailDTO { Code = "RE-0001", Idstore = 1 };
                retail.RetailDetails.Add(new RetailDetailDTO { Code = "0001", Idinventory = 5, Idunit = 1, Quantity = qty, TaxPrice = 2, RetailPrice = 2, TaxAmount = qty * 2 });
                retail.RetailDetails.Add(new RetailDetailDTO { Code = "0002", Idinventory = 6, Idunit = 1, Quantity = 1, TaxPrice = 3.5M, RetailPrice = 3.5M, TaxAmount = 3.5M });
                SalesPromotionDetailDTO rule = new SalesPromotionDetailDTO { AmountMeet = decimal.Parse(input[2]), GiftItem = 1 };
                rule.MultDetails.Add(new SalesPromotionMultDetailDTO { Idinventory = 6, Idunit = 1 });
                RetailPromotionReturnDTO promotion = new RetailPromotionReturnDTO { PromotionId = 20, PromotionCode = "PR-WG", PromotionType = "1621", MeetCondition = "1629" };
                promotion.Details.Add(rule);
                promotion.RetailDetails.Add(retail.RetailDetails[0]);
                bool given = new RunGiftPromotionBp().SelfRunGiftRetailDetail(promotion, retail);
                Console.WriteLine("J082 gift given: " + given);
                foreach (RetailDetailDTO d in retail.RetailDetails)
                    Console.WriteLine("J082 line " + d.Code + " inventory " + d.Idinventory + " qty " + d.Quantity + " present " + d.IsPresent + " amount " + d.TaxAmount + " discount " + d.DetailDiscountAmount);
                return;
            }
            SalesPromotionDTO dto = bp.GetInstance(input[1]);
            dto.Code = "PR-0001";
            dto.VoucherDate = new DateTime(2026, 12, 13);
            dto.BeginDate = DateTime.Parse(input[2]);
            dto.EndDate = DateTime.Parse(input[3]);
            dto.OverallDiscountRate = 0.9M;
            dto.MemberType = "1,01,普通会员;";
            dto.Stores.Add(new SalesPromotionStoreDTO { Code = "0001", Idstore = 1 });
            bp.Create(dto);
            Console.WriteLine("J079 created " + input[1] + " id " + dto.ID + " week " + dto.Week);
            dto.MemberType = "1,01,普通会员;"; // as the card posts it (id,code,name)
            bp.Audit(dto);
            Console.WriteLine("J079 audited, state " + dto.VoucherState.Id + ", effective " + dto.EffectDate + ", stored state " + db.findValue("select VoucherState from PR_SalesPromotion where id=@id", new System.Data.SqlClient.SqlParameter("@id", dto.ID)));
            // J079 close and reopen: the voucher type's name (SM_VoucherType.VoucherName, the 5th input set on the account's row) picks the terminal processors (050's ...For<name>)
            if (input.Length > 4)
                db.executeNonQuery("update SM_VoucherType set VoucherName=@name where code=@code",
                    new System.Data.SqlClient.SqlParameter("@code", input[1]), new System.Data.SqlClient.SqlParameter("@name", input[4]));
            // as the card posts the voucher: changed (closed: VoucherState 02), with the member types as (id,code,name) and the voucher as it was loaded
            EnumItem audited = dto.VoucherState;
            dto.VoucherState = ServiceFactory.getService<IEnumService>().getEnumValue("VoucherState", "02");
            dto.MemberType = "1,01,普通会员;";
            dto.DTOStatus = DTOStatus.Modified;
            dto.SetDynamicFieldValue("__old_dto__", bp.FindById(dto.ID));
            bp.Close(dto);
            Console.WriteLine("J079 closed, stored state " + db.findValue("select VoucherState from PR_SalesPromotion where id=@id", new System.Data.SqlClient.SqlParameter("@id", dto.ID)));
            dto.VoucherState = audited;
            dto.MemberType = "1,01,普通会员;";
            dto.DTOStatus = DTOStatus.Modified;
            dto.SetDynamicFieldValue("__old_dto__", bp.FindById(dto.ID));
            bp.Open(dto);
            Console.WriteLine("J079 reopened, stored state " + db.findValue("select VoucherState from PR_SalesPromotion where id=@id", new System.Data.SqlClient.SqlParameter("@id", dto.ID)));
        }
    }
}
