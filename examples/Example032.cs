using System;
using System.IO;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.RCHK.BP;

namespace Ufida.T.Examples
{
    /// <summary>
    /// 032: the report catalogue for PC and WeChat callers, a card's dimensions and its info table (J086).
    /// Input: SQL file with the RCHK data, report, data source (PC / wechat), page size.
    /// </summary>
    public static class Example032
    {
        public static void Run(string[] input)
        {
            TPContext.Current.SetUser(new UserInfo { UserID = "1", DataSource = "DS032", IsLogin = true });
            DBSessionFactory.getDBSession().executeNonQuery(File.ReadAllText(input[0]));
            int pageSize = input.Length > 3 ? int.Parse(input[3]) : int.MaxValue;
            foreach (var set in new RCHKReportModelBP().GetRepoetDetailModelInfo(input[1], input[2], 1, pageSize))
            {
                Console.WriteLine("J086 " + input[2] + " card " + set.key + " " + set.title + " show " + set.show + " main " + set.ismain + " pages " + set.TotalPage);
                foreach (var d in new RCHKDimensionBP().GetDimensionTableForApi(set.key)) Console.WriteLine("  dimension " + d.key + " " + d.title + " checked " + d.@checked);
                foreach (var w in new RCHKInfoBP().GetInfoTableForApi(set.key)) Console.WriteLine("  info " + w.key + " " + w.title + " " + w.value + " " + w.type);
            }
        }
    }
}
