using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.BAP.Base.SMInterface;
using Ufida.T.BAP.Test.TestAccount;
using Ufida.T.DI.DTO;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Interface;
using Ufida.T.SM.AccountOption;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.UA.DI.Common;

namespace Ufida.T.Examples
{
    /// <summary>
    /// 048: auto-assign batches to distribution lines (J178) on the data source "example" with the option AutoConfirmBatchNumberMode on
    /// (the platform's option service answers, not 002's). Input: the lines as code:batch[:inventory:out-warehouse], e.g. `2:B2 1: 3::7:1`,
    /// and SQL statements (any input with a space) run first, e.g. the current stock "insert into ST_CurrentStock(idinventory,idwarehouse,batch,baseQuantity) values (7,1,'B7',5)".
    /// Lines with a batch are kept; the others get a batch of their inventory's current stock in their warehouse (the platform's batch dispatch).
    /// Also the platform's plug-in hooks that no start of the repo reaches, each running every module's plug-ins (047-050): `udi &lt;field&gt; &lt;title&gt; &lt;voucher ids&gt;`
    /// (a user-defined item changed, J170, J177, J183), `merge &lt;from&gt; &lt;to&gt;` (a partner merged into another: J170, J177, J183, J189),
    /// `testaccount` (a test account's demo data: J170, J189; the account's archives and enumerations as input, e.g. tests/data/048/testaccount.sql), printing what was made
    /// (the members with their type, salesman, district, password and opening points).
    /// </summary>
    public static class Example048
    {
        public static void Run(string[] input)
        {
            TPContext.Current.SetUser(new UserInfo { UserID = "1", Name = "demo", DataSource = "example", LoginDate = DateTime.Today, AccountantYear = DateTime.Today.Year });
            ServiceFactory.Register(typeof(IAccountOptionService), new AccountOptionService());
            // the account's enumerations (eap_enum), not those example 002 answers
            ServiceFactory.Register(typeof(IEnumService), new EnumService());
            foreach (string sql in input.Where(i => i.Contains(" "))) DBSessionFactory.getDBSession().executeNonQuery(sql);
            input = input.Where(i => !i.Contains(" ")).ToArray();
            switch (input.FirstOrDefault())
            {
                case "udi":
                    UDIModifyingDispatcher.Operate(new List<UserDefineItemInfo> { new UserDefineItemInfo { FieldName = input[1], Title = input[2], IsPublic = true, beUsed = true, VoucherIDs = input[3] } });
                    Console.WriteLine("user-defined item " + input[1] + " changed");
                    return;
                case "merge":
                    try
                    {
                        ReplacePartnerDispatcher.ReplacePartners(new PartnerDTO { ID = input[1] }, new PartnerDTO { ID = input[2] });
                        Console.WriteLine("partner " + input[1] + " merged into " + input[2]);
                    }
                    catch (Exception e)
                    {
                        // the promotion module's merge (029, last by name) runs EXEC [dbo].[PR_SP_ReplacePartner]: the SQL stand-in has no stored procedures
                        Console.WriteLine("partner merge stops at: " + e.Message.Replace("\n", " "));
                    }
                    return;
                case "testaccount":
                    // the user's marketing organ, as the sign-in sets it: the account's first
                    object organ = DBSessionFactory.getDBSession().findValue("select min(id) from AA_MarketingOrgan");
                    TPContext.Current.User.CurrentMarketOrg = organ == null || organ is DBNull ? null : new MarketOrg { ID = Convert.ToString(organ) };
                    TestAccountDispatcher.Generate();
                    foreach (string table in new[] { "AA_DR_Store", "AA_DR_MemberType", "PR_SalesPromotion" })
                        Console.WriteLine(table + ": " + string.Join(" ", DBSessionFactory.getDBSession().findDataTable("select code from " + table + " order by id").Rows.Cast<System.Data.DataRow>().Select(r => r[0])));
                    // the members: code (member type, salesman, district, password, opening points)
                    Console.WriteLine("AA_DR_Member: " + string.Join(" ", DBSessionFactory.getDBSession().findDataTable("select code || ' (' || (select code from AA_DR_MemberType where id=idmembertype) || ', ' || (select name from AA_Person where id=idperson) || ', ' ||" +
                        " (select name from AA_District where id=iddistrict) || ', ' || isnull(password,'') || ', ' || openintegral || ')' from AA_DR_Member order by id").Rows.Cast<System.Data.DataRow>().Select(r => r[0])));
                    return;
            }
            DBSessionFactory.getDBSession().executeNonQuery("delete from eap_accInformation where name='AutoConfirmBatchNumberMode'; insert into eap_accInformation(name,value,SysID) values ('AutoConfirmBatchNumberMode','1','ST')");
            DistributionDTO dto = new DistributionDTO();
            foreach (string[] line in input.Select(l => l.Split(':')))
                dto.DistributionDetails.Add(new DistributionDetailDTO { Code = line[0], Batch = line[1], Idinventory = line.Length > 2 ? line[2] : null, IdoutWarehouse = line.Length > 3 ? line[3] : null });
            AllocateBatchHelper.AutoAllocateBatchForDistribution(dto);
            foreach (DistributionDetailDTO d in dto.DistributionDetails) Console.WriteLine(d.Code + " " + d.Batch);
        }
    }
}
