using System;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.PR.BE;
using Ufida.T.PR.DTO;

namespace Ufida.T.Examples
{
    /// <summary>
    /// 029: a promotion voucher made and saved with its weekday, detail and title texts (J079 BE part);
    /// a merged partner replaced in promotion data (J080, a stored procedure).
    /// Input: create &lt;voucher type PR0501..PR0511&gt; &lt;begin yyyy-MM-dd&gt; &lt;end yyyy-MM-dd&gt; | replace &lt;from&gt; &lt;to&gt;
    /// </summary>
    public static class Example029
    {
        public static void Run(string[] input)
        {
            TPContext.Current.SetUser(new UserInfo { UserID = "1", DataSource = "DS029", IsLogin = true, LoginDate = new DateTime(2026, 12, 13) });
            // the signed-in user of the account (the user service reads him from eap_user)
            DBSession db = DBSessionFactory.getDBSession();
            if (db.getCount("eap_user", "id='1'") == 0) db.executeNonQuery("insert into eap_user (id, code, name) values ('1', 'demo', 'demo')");
            PromotionEnums(db);
            if (input[0] == "create")
            {
                SalesPromotion be = new SalesPromotion();
                SalesPromotionDTO dto = be.GetInstance(input[1]);
                dto.Code = "PR-0001";
                dto.BeginDate = DateTime.Parse(input[2]);
                dto.EndDate = DateTime.Parse(input[3]);
                be.Create(dto);
                Console.WriteLine("J079 " + input[1] + " type " + dto.PromotionType?.Code + " id " + dto.ID + " week " + dto.Week);
                Console.WriteLine("J079 details " + dto.PromotionDetails);
                Console.WriteLine("J079 title " + dto.PromotionTitle);
            }
            else
            {
                try
                {
                    ReplacePartnerHelper.ReplacePartners(new PartnerDTO { ID = input[1] }, new PartnerDTO { ID = input[2] });
                    Console.WriteLine("J080 replaced " + input[1] + " by " + input[2]);
                }
                catch (Exception e)
                {
                    // EXEC [dbo].[PR_SP_ReplacePartner]: the SQL stand-in has no stored procedures.
                    Console.WriteLine("J080 stops at the stored procedure: " + e.Message.Replace("\n", " "));
                }
            }
        }

        /// <summary>
        /// The account's enumerations a promotion reads (the platform's enum service answers from eap_enum): the promotion
        /// types with the ids 029/030 compare (1615..1622, 2103, 2104, 51115; 销售组合满赠 also as item of enumeration 392 in
        /// eap_EnumItem), weekdays, meet conditions (1628, 1629), objects (1625..1627), customers (2105..2109), stores (2162..2166),
        /// discount and cash-back ways, truss conditions (2110, 2111) and the voucher states (181, 189; 02 closed).
        /// </summary>
        public static void PromotionEnums(DBSession db)
        {
            if (db.getCount("eap_enum", "enumType='DR_PromotionType'") > 0) return;
            db.executeNonQuery("insert into eap_enum (id, enumType, code, name) values "
                + "('1615','DR_PromotionType','00','整单折扣'),('1616','DR_PromotionType','01','单品折扣'),('1617','DR_PromotionType','02','整单返现/折扣'),"
                + "('1618','DR_PromotionType','03','单品返现/折扣'),('1619','DR_PromotionType','04','整单满减优惠'),('1620','DR_PromotionType','05','单品满赠'),"
                + "('1621','DR_PromotionType','06','整单满赠'),('1622','DR_PromotionType','07','单品组合满赠'),('2103','DR_PromotionType','10','单品返现'),"
                + "('2104','DR_PromotionType','11','单品赠货'),('51115','DR_PromotionType','12','销售组合满赠'),"
                + "('W00','DR_Week','00','星期一'),('W01','DR_Week','01','星期二'),('W02','DR_Week','02','星期三'),('W03','DR_Week','03','星期四'),"
                + "('W04','DR_Week','04','星期五'),('W05','DR_Week','05','星期六'),('W06','DR_Week','06','星期日'),"
                + "('1628','DR_MeetCondition','00','数量'),('1629','DR_MeetCondition','01','金额'),"
                + "('1625','DR_PromotionObject','00','存货'),('1626','DR_PromotionObject','01','存货分类'),('1627','DR_PromotionObject','02','品牌'),"
                + "('2105','DR_PromotionCustomer','00','全部客户'),('2106','DR_PromotionCustomer','01','客户分类'),('2107','DR_PromotionCustomer','02','销售区域'),"
                + "('2108','DR_PromotionCustomer','03','业务员'),('2109','DR_PromotionCustomer','04','销售片区'),"
                + "('2166','DR_PromotionStore','00','全部门店'),('2162','DR_PromotionStore','01','门店'),('2163','DR_PromotionStore','02','门店类型'),"
                + "('2164','DR_PromotionStore','03','部门'),('2165','DR_PromotionStore','04','商圈'),"
                + "('1630','DR_DiscountWay','00','折扣'),('1633','DR_CashBackWay','00','折扣'),('1634','DR_CashBackWay','01','返现'),"
                + "('2112','DR_CashBackWay','02','阶梯折扣'),('2113','DR_CashBackWay','03','阶梯返现'),"
                + "('2110','DR_TrussCondition','00','组合满足'),('2111','DR_TrussCondition','01','按原数量'),"
                + "('181','VoucherState','00','未审核'),('189','VoucherState','01','已审核'),('190','VoucherState','02','关闭');"
                + "insert into eap_EnumItem (id, idEnum, code, name) values ('51115', 392, '12', '销售组合满赠');");
        }
    }
}
