using System;
using System.IO;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.ME.BE;
using Ufida.T.ME.DTO;

namespace Ufida.T.Examples
{
    /// <summary>025: a member's points by kind up to a clearing date, and those used after it (J066, IntegralClear.GetIntegralInfo). Input: data folder, member id, clear date, [SQL file run on acc1 first].</summary>
    public static class Example025
    {
        public static void Run(string[] input)
        {
            DBSessionFactory.UseDataFolder(input[0]);
            TPContext.Current.SetUser(new UserInfo { UserID = "1", UserName = "demo", DataSource = "acc1" });
            if (input.Length > 3) DBSessionFactory.getDBSession().executeNonQuery(File.ReadAllText(input[3]));
            IntegralClearDTO clear = new IntegralClearDTO { Member = new Ufida.T.AA.DR.DTO.MemberDTO { ID = input[1] }, ClearDate = DateTime.Parse(input[2]), OprateDate = DateTime.Today };
            MemberIntegralInfo info = new IntegralClear().GetIntegralInfo(clear);
            Console.WriteLine("retail " + info.IntegralRetail + ", adjusted " + info.IntegralAdjust + ", for gifts " + info.IntegralForGift + ", cleared " + info.IntegralClear
                + ", to stored value " + info.IntegralForStorage + ", used after the date " + info.UseIntegralCurDate);
        }
    }
}
