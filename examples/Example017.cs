using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Sync.BE;

namespace Ufida.T.Examples
{
    /// <summary>
    /// 017: run SQL statements in batched transactions on the data source "example" and print the failures (J041),
    /// or unpack an uploaded zipped SQLite database and print its tables (J039).
    /// Input: "batch" and the statements, or "unpack" and the zip file.
    /// </summary>
    public static class Example017
    {
        public static void Run(string[] input)
        {
            TPContext.Current.SetUser(new UserInfo { UserID = "1", Name = "demo", DataSource = "example", AccountNum = "1", ClientType = "0" });
            if (input.Length > 1 && input[0] == "unpack")
            {
                foreach (KeyValuePair<string, DataTable> t in new SqlListBE().GenerateTable(File.ReadAllBytes(input[1])))
                    Console.WriteLine(t.Key + ": " + string.Join("; ", t.Value.Rows.Cast<DataRow>().Select(r => string.Join(",", r.ItemArray))));
                return;
            }
            Dictionary<string, int> sqls = input.Skip(1).Select((s, i) => new { s, i }).ToDictionary(x => x.s, x => x.i);
            List<string> errors = ExecuteBatchSql.ExecuteSql(new StringBuilder(), sqls);
            Console.WriteLine(errors.Count == 0 ? "all statements ran" : "failed: " + string.Join(Environment.NewLine, errors));
        }
    }
}
