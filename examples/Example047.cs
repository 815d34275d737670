using System;
using System.Data;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.UA.AA.DR;

namespace Ufida.T.Examples
{
    /// <summary>
    /// 047: a member's related vouchers (J171) on the data source "example". Input: relation code (AA1060_1..7), member id,
    /// selected fields, then SQL statements that put the data there first, e.g.
    /// `AA1060_2 m1 MemberRetailDTO.Code "insert into AA_DR_MemberNew(id,code,name) values ('m1','M01','Li')" "insert into AA_DR_MemberRetail(id,code,idMember,VoucherDate,ConsumeType) values ('r1','R01','m1','2026-01-02','1')"`.
    /// </summary>
    public static class Example047
    {
        public static void Run(string[] input)
        {
            TPContext.Current.SetUser(new UserInfo { UserID = "1", Name = "demo", DataSource = "example" });
            foreach (string sql in input.Skip(3)) DBSessionFactory.getDBSession().executeNonQuery(sql);
            DataTable table = AbstractFindMemberByRelation.Create(input[0]).FindByRelation(input[1], input[0], input[2], null).DataTable;
            foreach (DataRow row in table.Rows) Console.WriteLine(string.Join(", ", row.ItemArray));
            Console.WriteLine(table.Rows.Count + " voucher(s)");
        }
    }
}
