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
    }
}
