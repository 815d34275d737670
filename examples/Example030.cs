using System;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.PR.BP;
using Ufida.T.PR.DTO;
using Ufida.T.SM.FunctionEnableSetting.Interface;
using Ufida.T.SM.PeriodSetting.Interface;

namespace Ufida.T.Examples
{
    /// <summary>
    /// 030: a promotion voucher created and audited through its BP (J079).
    /// Input: create &lt;voucher type PR0501..PR0511&gt; &lt;begin yyyy-MM-dd&gt; &lt;end yyyy-MM-dd&gt;
    /// </summary>
    public static class Example030
    {
        public static void Run(string[] input)
        {
            TPContext.Current.SetUser(new UserInfo { UserID = "1", DataSource = "DS030", IsLogin = true, LoginDate = new DateTime(2026, 12, 13) });
            // the account's calendar and module start (promotions from 2026-01), as 034's example has it
            ServiceFactory.Register(typeof(IPeriodService), new Example034.Calendar());
            ServiceFactory.Register(typeof(IFunctionEnable), new Example034.Calendar());
            DBSession db = DBSessionFactory.getDBSession();
            // the account's default member type (every promotion but the member ones gets it)
            if (db.getCount("AA_DR_MemberType", "id=1") == 0) db.executeNonQuery("insert into AA_DR_MemberType (id, code, name) values (1, '01', '普通会员')");
            if (db.getCount("AA_DR_Store", "id=1") == 0) db.executeNonQuery("insert into AA_DR_Store (id, code, name) values (1, 'S01', '总店')");
            SalesPromotionBP bp = new SalesPromotionBP();
            SalesPromotionDTO dto = bp.GetInstance(input[1]);
            dto.Code = "PR-0001";
            dto.VoucherDate = new DateTime(2026, 12, 13);
            dto.BeginDate = DateTime.Parse(input[2]);
            dto.EndDate = DateTime.Parse(input[3]);
            dto.IsMonday = dto.IsTuesday = dto.IsWednesday = dto.IsThursday = dto.IsFriday = dto.IsSaturday = dto.IsSunday = true;
            dto.OverallDiscountRate = 0.9M;
            dto.MemberType = "1,01,普通会员;";
            dto.Stores.Add(new SalesPromotionStoreDTO { Code = "0001", Idstore = 1 });
            bp.Create(dto);
            Console.WriteLine("J079 created " + input[1] + " id " + dto.ID + " state " + dto.VoucherState?.Code);
            dto.MemberType = "1,01,普通会员;"; // as the card posts it (id,code,name)
            bp.Audit(dto);
            Console.WriteLine("J079 audited, state " + dto.VoucherState.Id + ", effective " + dto.EffectDate + ", stored state " + db.findValue("select VoucherState from PR_SalesPromotion where id=1"));
        }
    }
}
