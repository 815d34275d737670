// Stand-in for SQL Server: runs the code's T-SQL on SQLite (Mono.Data.Sqlite), one database file
// per data source name in a folder that a setting names. It rewrites only the T-SQL forms the jobs
// hit and takes the SqlParameters the code builds, by name and value. Each new database file gets
// the tables of the platform's schema files. Text compares without case, as SQL Server's usual collation.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Ufida.T.Stubs
{
    public static class SqlStandIn
    {
        /// <summary>Folder of the database files.</summary>
        public static string DataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");

        /// <summary>The schema scripts applied to a new database file.</summary>
        public static Func<IEnumerable<string>> Schema = () => new string[0];

        private static readonly object Sync = new object();
        private static readonly HashSet<string> Ready = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private static readonly HashSet<string> Dropped = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public static string FileOf(string dsName)
        {
            return Path.Combine(DataFolder, dsName + ".db");
        }

        /// <summary>Opens the database of a data source, creating it with the schema when new; a dropped one is refused, as SQL Server refuses it.</summary>
        public static DbConnection Open(string dsName)
        {
            string file = FileOf(dsName);
            lock (Sync)
            {
                if (Dropped.Contains(file)) throw new InvalidOperationException("Cannot open database \"" + dsName + "\": it was dropped.");
                if (!Ready.Contains(file) || !File.Exists(file))
                {
                    Directory.CreateDirectory(DataFolder);
                    using (SqliteConnection init = Connect(file))
                    {
                        foreach (string script in Schema())
                        {
                            using (SqliteCommand cmd = init.CreateCommand())
                            {
                                cmd.CommandText = NoCase(script);
                                cmd.ExecuteNonQuery();
                            }
                        }
                    }
                    Ready.Add(file);
                }
            }
            return Connect(file);
        }

        private static readonly Regex CreateTable = new Regex(@"\b(?:create\s+(?:temp\s+)?table\s+(?:if\s+not\s+exists\s+)?[#\w.\[\]""]+|declare\s+@\w+\s+table)\s*\((?:[^()]|\([^()]*\))*\)", RegexOptions.IgnoreCase);
        private static readonly Regex IsNull = new Regex(@"\bISNULL\s*\(((?:[^()]|\((?<d>)|\)(?<-d>))*?)(?(d)(?!))\)", RegexOptions.IgnoreCase);
        private static readonly Regex TextColumn = new Regex(@"(?<=[(,]\s*[\w\[\]""]+\s+)(?:n?(?:var)?char|n?text)\b(?:\s*\(\s*(?:\d+|max)\s*\))?(?!\s*collate\b)", RegexOptions.IgnoreCase);

        /// <summary>The text columns a table declares compare without case (NOCASE: =, IN, LIKE, ORDER BY, GROUP BY, DISTINCT, keys), as SQL Server's usual collation.</summary>
        private static string NoCase(string sql)
        {
            return CreateTable.Replace(sql, t => TextColumn.Replace(t.Value, "$0 COLLATE NOCASE"));
        }

        /// <summary>replace(x, a, b): each a in x found without case, as SQL Server's usual collation finds it (SQLite's own replace keeps case).</summary>
        [SqliteFunction(Name = "replace", Arguments = 3, FuncType = FunctionType.Scalar)]
        private class Replace : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (Array.Exists(args, a => a is DBNull)) return DBNull.Value;
                string find = Convert.ToString(args[1], CultureInfo.InvariantCulture), with = Convert.ToString(args[2], CultureInfo.InvariantCulture);
                return find.Length == 0 ? args[0] : Regex.Replace(Convert.ToString(args[0], CultureInfo.InvariantCulture), Regex.Escape(find), m => with, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            }
        }

        static SqlStandIn() { SqliteFunction.RegisterFunction(typeof(Replace)); }

        private static SqliteConnection Connect(string file)
        {
            SqliteConnection cn = new SqliteConnection("Data Source=" + file + ";Version=3;BinaryGUID=False;Default Timeout=30");
            cn.Open();
            return cn;
        }

        /// <summary>Drops the database of a data source (DROP DATABASE): its file goes, and it is not opened again until Create makes it.</summary>
        public static void Drop(string dsName)
        {
            string file = FileOf(dsName);
            lock (Sync)
            {
                File.Delete(file);
                Ready.Remove(file);
                Dropped.Add(file);
            }
        }

        /// <summary>Makes the database of a data source anew (CREATE DATABASE): the next open gives it the schema and nothing else.</summary>
        public static void Create(string dsName)
        {
            string file = FileOf(dsName);
            lock (Sync)
            {
                File.Delete(file);
                Ready.Remove(file);
                Dropped.Remove(file);
            }
        }

        /// <summary>Forgets which files are ready or dropped, e.g. after a test removed the folder.</summary>
        public static void Reset()
        {
            lock (Sync) { Ready.Clear(); Dropped.Clear(); }
        }

        private static readonly Regex Top = new Regex(@"^(\s*select\s+(?:distinct\s+)?)top\s*\(?\s*(\d+)\s*\)?\s+", RegexOptions.IgnoreCase);
        private static readonly Regex IfNotExists = new Regex(@"^\s*if\s+not\s+exists\s*\((?<q>.*?)\)\s*begin\s+insert\s+into\s+(?<t>.*?)\bvalues\s*\((?<v>.*)\)\s*;?\s*end\s+else\s+begin\s+(?<u>update\s.*?)\bwhere\b(?<w>.*?);?\s*end\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex BeginExec = new Regex(@"^\s*begin\s+exec\s*\(\s*'(?<s>(?:[^']|'')*)'\s*\)\s*;?\s*end\s*$", RegexOptions.IgnoreCase);
        private static readonly Regex NoLock = new Regex(@"(\s*with)?\s*\(\s*nolock\s*\)", RegexOptions.IgnoreCase);

        private static readonly Regex IfExists = new Regex(@"\bif\s+(not\s+)?exists\s*\(", RegexOptions.IgnoreCase);
        private static readonly Regex Then = new Regex(@"\G\s*begin\s(.*?)\bend\b", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex SelectElse = new Regex(@"\G\s*(select\b.*?)\s+else\s+(select\b.*?)\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex Else = new Regex(@"\G\s*else\s+(?:begin\s(.*?)\bend\b|return\b)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex InsertValues = new Regex(@"^\s*(insert\s+into\s+[^(]+\([^)]*\))\s*values\s*\((.*)\)\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex Where = new Regex(@"\bwhere\b", RegexOptions.IgnoreCase);

        /// <summary>
        /// IF [NOT] EXISTS(q) SELECT a ELSE SELECT b: one select of a CASE.
        /// IF [NOT] EXISTS(q) BEGIN a END [ELSE BEGIN b END | ELSE RETURN]: each statement of a branch gets the
        /// branch's condition (INSERT ... VALUES becomes INSERT ... SELECT ... WHERE, UPDATE and DELETE get it in
        /// their WHERE); the ELSE branch runs first so that the THEN branch's insert does not change its condition.
        /// </summary>
        private static string Conditional(string s)
        {
            Match m;
            while ((m = IfExists.Match(s)).Success)
            {
                int open = m.Index + m.Length - 1, depth = 0, close = open;
                for (bool quoted = false; close < s.Length; close++)
                {
                    if (s[close] == '\'') quoted = !quoted;
                    else if (!quoted && s[close] == '(') depth++;
                    else if (!quoted && s[close] == ')' && --depth == 0) break;
                }
                string exists = "exists" + s.Substring(open, close - open + 1);
                Match pick = SelectElse.Match(s, close + 1);
                if (pick.Success)
                {
                    s = s.Substring(0, m.Index) + "select case when " + (m.Groups[1].Success ? "not " : "") + exists + " then (" + pick.Groups[1].Value + ") else (" + pick.Groups[2].Value + ") end";
                    continue;
                }
                Match then = Then.Match(s, close + 1), other = then.Success ? Else.Match(s, then.Index + then.Length) : Match.Empty;
                if (!then.Success) break;
                string yes = m.Groups[1].Success ? "not " + exists : exists, no = m.Groups[1].Success ? exists : "not " + exists;
                string body = (other.Success && other.Groups[1].Success ? Guard(Separate(other.Groups[1].Value), no) + ";" : "") + Guard(Separate(then.Groups[1].Value), yes);
                int end = other.Success ? other.Index + other.Length : then.Index + then.Length;
                s = s.Substring(0, m.Index) + body + ";" + s.Substring(end);
            }
            return s;
        }

        private static readonly Regex Word = new Regex(@"\b(begin|case|end)\b", RegexOptions.IgnoreCase);
        private static readonly Regex SelectAssign = new Regex(@"\bselect\s+(@\w+)\s*=\s*(.+?)\s+(from\b[^\r\n]*)", RegexOptions.IgnoreCase);
        private static readonly Regex IfCondition = new Regex(@"\bif\b(?>\s*)(?!(?:not\s+)?exists\b)(.+?)\s+begin\s", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex SetValue = new Regex(@"\bset\s+(@\w+)\s*=\s*('(?:[^']|'')*'|-?\d+(?:\.\d+)?)\s*(?:;|(?=\r?\n|$))", RegexOptions.IgnoreCase);

        /// <summary>
        /// DECLARE @v type, ...; SET @v = value; SELECT @v = x FROM ...: each later @v becomes that select, one that no select sets its value.
        /// IF condition BEGIN ... END (IF(condition) too): each statement of the block gets the condition, taken once before the block runs.
        /// </summary>
        private static string Variables(string s)
        {
            if (!Regex.IsMatch(s, @"\bdeclare\s+@\w+\s+(?!table\b)\w", RegexOptions.IgnoreCase)) return s;
            s = Regex.Replace(s, @"\bdeclare\s+@\w+\s+\w+(\(\d+\))?(\s*,\s*@\w+\s+\w+(\(\d+\))?)*", "", RegexOptions.IgnoreCase);
            Dictionary<string, string> values = new Dictionary<string, string>();
            s = SetValue.Replace(s, v => { values[v.Groups[1].Value] = v.Groups[2].Value; return ""; });
            Match m;
            while ((m = SelectAssign.Match(s)).Success)
            {
                string value = "(select " + m.Groups[2].Value + " " + m.Groups[3].Value + ")";
                s = s.Substring(0, m.Index) + Regex.Replace(s.Substring(m.Index + m.Length), Regex.Escape(m.Groups[1].Value) + @"\b", value);
            }
            foreach (KeyValuePair<string, string> v in values) s = Regex.Replace(s, Regex.Escape(v.Key) + @"\b", v.Value.Replace("$", "$$"));
            for (int n = 1; (m = IfCondition.Match(s)).Success; n++)
            {
                int depth = 1, end = m.Index + m.Length;
                for (Match w = Word.Match(s, end); w.Success && depth > 0; w = w.NextMatch())
                {
                    depth += w.Value.ToLower() == "end" ? -1 : 1;
                    end = depth == 0 ? w.Index : w.Index + w.Length;
                }
                string flag = "temp_if" + n;
                s = s.Substring(0, m.Index) + ";create temp table if not exists " + flag + " (v); delete from " + flag + "; insert into " + flag + " select 1 where (" + m.Groups[1].Value + ");"
                    + Guard(Separate(s.Substring(m.Index + m.Length, end - m.Index - m.Length)), "exists(select 1 from " + flag + ")") + ";" + s.Substring(Math.Min(s.Length, end + 3));
            }
            return s;
        }

        /// <summary>T-SQL needs no ";" between statements, SQLite does.</summary>
        private static string Separate(string s)
        {
            return Regex.Replace(s, @"(?<=[^;\s(])(\s+)(?=(insert\s+into|update\s+\S+\s+set|delete\s+from)\s)", ";$1", RegexOptions.IgnoreCase);
        }

        /// <summary>Selects one after another (a batch that fills a DataSet): a select that starts a line outside parentheses, after a select, starts a statement.</summary>
        private static string SeparateSelects(string s)
        {
            MatchCollection lines = Regex.Matches(s, @"\n[ \t]*(?=select\b)", RegexOptions.IgnoreCase);
            for (int i = lines.Count - 1; i >= 0; i--)
            {
                string before = Regex.Replace(s.Substring(0, lines[i].Index), @"'[^']*'|--[^\n]*", "");
                string last = before.Substring(before.LastIndexOf(';') + 1).Trim();
                if (before.Split('(').Length == before.Split(')').Length && Regex.IsMatch(last, @"^select\b(?!.*\b(union|all|except|intersect)$)", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                    s = s.Insert(lines[i].Index + lines[i].Length, ";");
            }
            return s;
        }

        private static string Guard(string statements, string condition)
        {
            List<string> result = new List<string>();
            foreach (string st in statements.Split(';'))
            {
                if (st.Trim().Length == 0) continue;
                Match insert = InsertValues.Match(st);
                if (insert.Success) result.Add(insert.Groups[1].Value + " select " + insert.Groups[2].Value + " where " + condition);
                else
                {
                    // the statement's own WHERE is the one outside any parentheses
                    Match where = Where.Match(st);
                    while (where.Success && st.Substring(0, where.Index).Split('(').Length != st.Substring(0, where.Index).Split(')').Length) where = where.NextMatch();
                    result.Add(where.Success ? st.Substring(0, where.Index) + "where (" + st.Substring(where.Index + 5) + ") and " + condition : st + " where " + condition);
                }
            }
            return string.Join(";", result);
        }

        private static readonly Regex DeclareValue = new Regex(@"\bdeclare\s+@(\w+)\s+(\w+)(?:\s*\(\s*\w+(?:\s*,\s*\d+)?\s*\))?\s*=\s*('(?:[^']|'')*'|[^;\r\n]+?)\s*(?:;|(?=\r?\n))", RegexOptions.IgnoreCase);

        /// <summary>
        /// A variable set once by SELECT @v = expr (no FROM), or a list built up by SELECT @v = @v + ',' + x FROM ...: a temporary
        /// table of its value(s), each later @v reads it; SET @sql = '...' + @v + '...' EXECUTE(@sql): the statements of the text.
        /// IF EXISTS (t in sys.tables, or in sysobjects as a user table) DROP TABLE t; SELECT ... INTO t FROM ...; a join's ON right after another's ON;
        /// #t a temporary table; DECLARE @v type = value.
        /// </summary>
        private static string Batch(string s)
        {
            s = Regex.Replace(s, @"\bdeclare\s+@(\w+)\s+n?varchar\(max\);\s*set\s+@\1\s*=\s*'([^']*)';\s*select\s+@\1\s*=\s*@\1\s*\+\s*','\s*\+\s*cast\((\w+) as \w+(?:\(\d+\))?\)\s+(from\b.*?)(?=\bdeclare\b|$)",
                "create temp table if not exists temp_$1 (v INTEGER); delete from temp_$1; insert into temp_$1 values ('$2'); insert into temp_$1 select $3 $4;", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            s = Regex.Replace(s, @"\bdeclare\s+@(\w+)\s+n?varchar\(max\);\s*set\s+@\1\s*=\s*'(.*?)'\s*execute\s*\(\s*@\1\s*\);?", m =>
                Regex.Replace(m.Groups[2].Value, @"'\s*\+\s*@(\w+)\s*\+\s*'", "select v from temp_$1"), RegexOptions.IgnoreCase | RegexOptions.Singleline);
            Match one = Regex.Match(s, @"\bdeclare\s+@(\w+)\s+n?varchar\(\d+\);\s*select\s+@\1\s*=\s*([^\r\n]+)", RegexOptions.IgnoreCase);
            if (one.Success)
                s = s.Substring(0, one.Index) + "create temp table if not exists temp_" + one.Groups[1].Value + " (v); delete from temp_" + one.Groups[1].Value + "; insert into temp_"
                    + one.Groups[1].Value + " select " + one.Groups[2].Value + ";" + Regex.Replace(s.Substring(one.Index + one.Length), "@" + one.Groups[1].Value + @"\b", "(select v from temp_" + one.Groups[1].Value + ")");
            s = Regex.Replace(s, @"\bif\s+exists\s*\(\s*select\s+\w+\s+from\s+(?:sys\.tables\s+where\s+name\s*=\s*N?'(?<t>\w+)'|sysobjects\s+where\s+id\s*=\s*object_id\s*\(\s*N?'(?:dbo\.)?(?<t>\w+)'\s*\)"
                + @"(?:\s+and\s+OBJECTPROPERTY\s*\(\s*id\s*,\s*N?'IsUserTable'\s*\)\s*=\s*1)?)\s*\)\s*drop\s+table\s+(?:dbo\.)?\k<t>\b", "drop table if exists ${t};", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\bselect\b((?:(?!\b(?:into|from|select)\b).)*?)\binto\s+(#?\w+)\s+(?=from\b)", "create table $2 as select$1 ", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            s = Regex.Replace(s, @"(\bon\s+(?:(?!\b(?:join|on|where|select|from)\b)[^()])*?)\s+on\s", "$1 and ", RegexOptions.IgnoreCase);
            // #name: a temporary table of the connection
            s = Regex.Replace(s, @"\bif\s*\(?\s*object_id\s*\(\s*N?'tempdb\.\.#(\w+)'\s*\)\s*is\s+not\s+null\s*\)?\s*(begin\s+)?drop\s+table\s+#\1\b\s*;?\s*(?(2)end\b\s*;?)", "drop table if exists $1;", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\bcreate\s+table\s+#", "create temp table ", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"'(?:[^']|'')*'|#(?=[A-Za-z_])", m => m.Value == "#" ? "" : m.Value);
            // DECLARE @v type = value: each later @v is the value (a date variable's 'yyyyMMdd' as the ISO text stored dates compare with)
            Match init;
            while ((init = DeclareValue.Match(s)).Success)
            {
                string value = Regex.IsMatch(init.Groups[2].Value, "^(date|datetime)$", RegexOptions.IgnoreCase) ? Regex.Replace(init.Groups[3].Value, @"^'(\d{4})(\d{2})(\d{2})'$", "'$1-$2-$3'") : init.Groups[3].Value;
                s = s.Substring(0, init.Index) + Regex.Replace(s.Substring(init.Index + init.Length), "@" + init.Groups[1].Value + @"\b", value.Replace("$", "$$"), RegexOptions.IgnoreCase);
            }
            return s;
        }

        private static readonly Regex Procedure = new Regex(@"\bobject_id\s*\(\s*N?'(?:dbo\.)?(?<p>\w+)'\s*\)\s+and\s+OBJECTPROPERTY\s*\(\s*id\s*,\s*N?'IsProcedure'\s*\)|\bexec(?:ute)?\s+(?!\()(?:\[?dbo\]?\.)?\[?(?<p>\w+)", RegexOptions.IgnoreCase);
        private static readonly Regex SubTop = new Regex(@"(\(\s*select\s+(?:distinct\s+)?)top\s*\(?\s*(\d+)\s*\)?\s+", RegexOptions.IgnoreCase);

        /// <summary>s split at each union [all] outside parentheses and quotes: the arms, with the unions between them.</summary>
        private static List<string> Arms(string s)
        {
            List<string> arms = new List<string>();
            int depth = 0, start = 0;
            foreach (Match m in Regex.Matches(s, @"'(?:[^']|'')*'|\(|\)|\bunion(?:\s+all)?\b", RegexOptions.IgnoreCase))
            {
                if (m.Value == "(") depth++;
                else if (m.Value == ")") depth--;
                else if (depth == 0 && m.Value[0] != '\'')
                {
                    arms.Add(s.Substring(start, m.Index - start));
                    arms.Add(m.Value);
                    start = m.Index + m.Length;
                }
            }
            arms.Add(s.Substring(start));
            return arms;
        }

        /// <summary>Rewrites the T-SQL forms SQLite lacks.</summary>
        public static string Translate(string sql)
        {
            // a stored procedure (EXEC p, or IF EXISTS (p in sysobjects) ...): SQLite has none, the call fails
            Match procedure = Procedure.Match(Regex.Replace(sql, @"'(?:[^']|'')*'", m => Regex.IsMatch(m.Value, @"^'\w+'$") ? m.Value : "''"));
            if (procedure.Success)
                throw new SqliteException("The SQL stand-in runs no stored procedure: " + procedure.Groups["p"].Value);
            Match exec = BeginExec.Match(sql);
            if (exec.Success) sql = exec.Groups["s"].Value.Replace("''", "'");
            string s = Variables(Conditional(Batch(NoLock.Replace(NoCase(sql), ""))));
            // ISNULL(a, b): IFNULL, its result compared without case as its column's (SQLite compares a function's result by BINARY): a drilled row's isnull(cast(member.code as varchar(100)),'') = 'v01'
            while (IsNull.IsMatch(s)) s = IsNull.Replace(s, "(IFNULL($1) COLLATE NOCASE)");
            s = Regex.Replace(s, @"\bGETDATE\s*\(\s*\)", "datetime('now','localtime')", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\bLEN\s*\(", "LENGTH(", RegexOptions.IgnoreCase);
            // datediff(MONTH|DAY, a, b): whole months / days from a to b
            s = Regex.Replace(s, @"\bdatediff\s*\(\s*MONTH\s*,\s*((?:[^(),]|\([^()]*\))+?)\s*,\s*((?:[^(),]|\([^()]*\))+?)\s*\)",
                "((CAST(strftime('%Y',$2) AS INTEGER)-CAST(strftime('%Y',$1) AS INTEGER))*12+CAST(strftime('%m',$2) AS INTEGER)-CAST(strftime('%m',$1) AS INTEGER))", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\bdatediff\s*\(\s*DAY\s*,\s*((?:[^(),]|\([^()]*\))+?)\s*,\s*((?:[^(),]|\([^()]*\))+?)\s*\)",
                "CAST(julianday(date($2))-julianday(date($1)) AS INTEGER)", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\bNEWID\s*\(\s*\)", "upper(hex(randomblob(16)))", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"(@@IDENTITY|SCOPE_IDENTITY\s*\(\s*\))", "last_insert_rowid()", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"(\[dbo\]|\bdbo)\.", "", RegexOptions.IgnoreCase);
            // DR_FN_StorageEncrypt(x, 1): stands in for the database's function that reads a stored balance back (mode 1); balances are kept in clear here, so x as read
            s = Regex.Replace(s, @"\bDR_FN_StorageEncrypt\s*\(((?:[^()]|\((?<d>)|\)(?<-d>))+?)(?(d)(?!)),\s*1\s*\)", "($1)", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\b\w+\.\.(?=\w)", ""); // database..table: a data source is its own file
            s = Regex.Replace(s, @"\bsys\.views\b", "(select name from sqlite_master where type='view')", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\bsys\.objects\b", "(select name, case type when 'table' then 'U' else 'V' end as type from sqlite_master)", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\bEAP_FN_ToDateTime\s*\(", "(", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"(?<![\w'])N'", "'");
            s = Regex.Replace(s, @"'(?:[^']|'')*'|\b0x([0-9A-Fa-f]+)\b", m => m.Groups[1].Success ? "x'" + m.Groups[1].Value + "'" : m.Value);
            // a date the code wrote with DateTime.ToString() (MM/dd/yyyy HH:mm:ss): the ISO text that stored dates compare with
            s = Regex.Replace(s, @"'(\d{2})/(\d{2})/(\d{4}) (\d{2}:\d{2}:\d{2})'", "'$3-$1-$2 $4'");
            // ... and one written with ToShortDateString() (MM/dd/yyyy): its midnight, as SQL Server reads it
            s = Regex.Replace(s, @"'(\d{2})/(\d{2})/(\d{4})'", "'$3-$1-$2 00:00:00'");
            // convert(decimal(p,s), x): x as a number (not rounded)
            s = Regex.Replace(s, @"\bconvert\s*\(\s*decimal\s*\(\s*\d+\s*,\s*\d+\s*\)\s*,", "(0.0+", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"(?<='\s*)\+(?!\+)|(?<!\+)\+(?=\s*')", "||");
            // (select x from ... for xml path('')): the rows' x run together
            s = Regex.Replace(s, @"\(\s*select\s+((?:(?!\bfrom\b)[^()]|\([^()]*\))+?)\s+(from\b(?:[^()]|\([^()]*\))*?)\s*for\s+xml\s+path\s*\(\s*''\s*\)\s*\)", "(select group_concat($1, '') $2)", RegexOptions.IgnoreCase);
            // a number run together with the next join, order by, and, or ("= 92inner join", "1=1order by", "1=1and"): SQL Server ends the number there
            s = Regex.Replace(s, @"(\b\d+)(?=(?:inner|left)\s+join\b|order\s+by\b|(?:and|or)\b)", "$1 ", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\bconvert\s*\(\s*n?varchar(?:\(\d+\))?\s*,\s*(datetime\('now','localtime'\))\s*,\s*121\s*\)", "strftime('%Y-%m-%d %H:%M:%f',$1)", RegexOptions.IgnoreCase);
            // convert(varchar, date, 120|121): the date's text as SQLite keeps it; left(x, n): its first n characters
            s = Regex.Replace(s, @"\bconvert\s*\(\s*n?varchar\s*,\s*([^(),]+?)\s*,\s*12[01]\s*\)", "CAST($1 AS TEXT)", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\bleft\s*\(((?:[^(),]|\([^()]*\))+?)\s*,\s*(\d+)\s*\)", "substr($1,1,$2)", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\+\s*convert\s*\(\s*n?varchar\s*,\s*([^()]+?)\)", "|| CAST($1 AS TEXT)", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\bconvert\s*\(\s*n?varchar\s*,\s*([^()]+?)\)", "CAST($1 AS TEXT)", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\bconvert\s*\(\s*n?(?:var)?char\s*\((\d+)\)\s*,\s*([^(),]+?)\s*,\s*\d+\s*\)", "substr($2,1,$1)", RegexOptions.IgnoreCase);
            // right(x, n): its last n characters; convert(date|datetime, x, style): the date as the stand-in keeps it (x may hold parentheses)
            s = Regex.Replace(s, @"\bright\s*\(((?:[^(),]|\([^()]*\))+?)\s*,\s*(\d+)\s*\)", "substr($1,-$2)", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\bconvert\s*\(\s*(?:small)?date(?:time)?\s*,\s*((?:[^()]|\((?<d>)|\)(?<-d>))+?)(?(d)(?!))\s*,\s*\d+\s*\)", "($1)", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\bconvert\s*\(\s*(\w+(?:\(\d+\))?)\s*,\s*([^()]+?)\)", "cast($2 as $1)", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\)\s+(?=delete\s+from\b)", "); ", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"^\s*delete\s+(?!from\b)(?=[\w\[])", "delete from ", RegexOptions.IgnoreCase);
            // statements on their own lines (no IF/BEGIN block): each insert/update/delete line starts a statement
            if (!Regex.IsMatch(s, @"\b(if|begin)\b", RegexOptions.IgnoreCase))
            {
                s = Regex.Replace(s, @"(\r?\n)\s*(?=(insert|update|delete)\b)", ";$1", RegexOptions.IgnoreCase);
                s = SeparateSelects(s);
            }
            s = Regex.Replace(s, @"\bdelete\s+(?!from\b)(\w+)", "delete from $1", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\binsert\s+(?!into\b)(\w+)", "insert into $1", RegexOptions.IgnoreCase);
            // update A set A.c=U.c from T A inner join T2 U on cond (A: the alias or the table; a right join to T2 updates the same rows): SQLite's update ... from
            s = Regex.Replace(s, @"\bupdate\s+(\w+)\s+set\s+([^;]*?)\s+from\s+(\w+)\s+(\w+)\s+(?:inner|right)\s+join\s+(\w+)\s+(\w+)\s+on\s+([^;]*)", m =>
                !m.Groups[1].Value.Equals(m.Groups[3].Value, StringComparison.OrdinalIgnoreCase) && !m.Groups[1].Value.Equals(m.Groups[4].Value, StringComparison.OrdinalIgnoreCase) ? m.Value
                : "update " + m.Groups[3].Value + " as " + m.Groups[4].Value + " set " + Regex.Replace(m.Groups[2].Value, @"(?<![\w.])(?:" + m.Groups[1].Value + "|" + m.Groups[4].Value + @")\.(\w+)\s*=", "$1=", RegexOptions.IgnoreCase)
                + " from " + m.Groups[5].Value + " as " + m.Groups[6].Value + " where " + m.Groups[7].Value, RegexOptions.IgnoreCase);
            // update T set T.c = ...: SQLite names the columns set bare
            s = Regex.Replace(s, @"\bupdate\s+(\w+)\s+set\s+([^;]*?)(?=\s+(from|where)\b|;|$)", m => "update " + m.Groups[1].Value + " set "
                + Regex.Replace(m.Groups[2].Value, @"(?<![\w.])" + m.Groups[1].Value + @"\.(\w+)\s*=", "$1=", RegexOptions.IgnoreCase), RegexOptions.IgnoreCase);
            // update T set ... from T A, X B where ...: the rows of T (A, its one reference) that the join finds, as SQLite's update T as A set ... from X B where ...
            s = Regex.Replace(s, @"\bupdate\s+(\w+)\s+set\s+([^;]*?)\s+from\s+\1\s+(\w+)\s*,", m => "update " + m.Groups[1].Value + " as " + m.Groups[3].Value + " set "
                + Regex.Replace(m.Groups[2].Value, @"(?<![\w.])" + m.Groups[3].Value + @"\.(\w+)\s*=", "$1=", RegexOptions.IgnoreCase) + " from ", RegexOptions.IgnoreCase);
            // update T set ... from T where ...: the rows of T the where finds
            s = Regex.Replace(s, @"\b(update\s+(\w+)\s+set\s+(?:(?!\b(?:from|select)\b)[^;])*?)\s+from\s+\2\s+(?=where\b)", "$1 ", RegexOptions.IgnoreCase);
            // IF [NOT] EXISTS (q) update ... ELSE insert ... values (...): the update, then the insert where q finds nothing
            s = Regex.Replace(s, @"\bif\s+exists\s*\((select\b[^()]*)\)\s*(update\b.*?)\belse\s+insert\s+into\s+([\w\[\]]+)\s*\(([^()]*)\)\s*values\s*\(([^()]*)\)",
                "$2; insert into $3 ($4) select $5 where not exists ($1)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            s = Regex.Replace(s, @"\bif\s+not\s+exists\s*\((select\b[^()]*)\)\s*insert\s+into\s+([\w\[\]]+)\s*\(([^()]*)\)\s*values\s*\(([^()]*)\)",
                "insert into $2 ($3) select $4 where not exists ($1);", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            // declare @t table (...): a temporary table
            foreach (Match m in Regex.Matches(s, @"\bdeclare\s+@(\w+)\s+table\b", RegexOptions.IgnoreCase))
                s = Regex.Replace(s, "@" + m.Groups[1].Value + @"\b", "temp_" + m.Groups[1].Value);
            s = Regex.Replace(s, @"\bdeclare\s+(temp_\w+)\s+table\s*(\([^()]*\))\s*;?", "create temp table if not exists $1 $2; delete from $1;", RegexOptions.IgnoreCase);
            // statements run together without ";" (... update x set ..., ... insert into ...), where no IF block is around
            if (!Regex.IsMatch(s, @"\bif\b", RegexOptions.IgnoreCase))
                s = Regex.Replace(s, @"(?<=[\w')\]])\s+(?=(update(\s+|(?=\[))[\w.\[\]]+\s+set|insert\s+into|delete\s+from)\b)", "; ", RegexOptions.IgnoreCase);
            // update a set a.x = v from t [as] a join ... where ...: the rows of t that the join finds
            Match upd = Regex.Match(s, @"^\s*update\s+(\w+)\s+set\s+(.*?)\s+from\s+(\w+)\s+(?:as\s+)?\1\b(.*?);?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (upd.Success)
                s = "update " + upd.Groups[3].Value + " set " + Regex.Replace(upd.Groups[2].Value, @"\b" + upd.Groups[1].Value + @"\.", "") + " where rowid in (select "
                    + upd.Groups[1].Value + ".rowid from " + upd.Groups[3].Value + " as " + upd.Groups[1].Value + " " + upd.Groups[4].Value + ")";
            // if not exists(q) begin insert ... values(...) end else begin update ... where w end
            Match ifNot = IfNotExists.Match(s);
            if (ifNot.Success)
            {
                string q = ifNot.Groups["q"].Value;
                return ifNot.Groups["u"].Value + " where (" + ifNot.Groups["w"].Value + ") and exists(" + q + "); insert into " + ifNot.Groups["t"].Value
                    + " select " + ifNot.Groups["v"].Value + " where not exists(" + q + ");";
            }
            s = Separate(s);
            // select top n .. union [all] select top n ..: each arm its own LIMIT n, in a sub-select (SQLite takes a LIMIT only after the last arm)
            List<string> arms = Arms(s);
            for (int i = 0; arms.Count > 1 && i < arms.Count; i += 2)
            {
                Match arm = Top.Match(arms[i]);
                if (arm.Success) arms[i] = " select * from (" + arm.Groups[1].Value + arms[i].Substring(arm.Length).TrimEnd().TrimEnd(';') + " LIMIT " + arm.Groups[2].Value + ") ";
            }
            s = string.Concat(arms);
            Match top = Top.Match(s);
            if (top.Success)
            {
                s = top.Groups[1].Value + s.Substring(top.Length).TrimEnd().TrimEnd(';') + " LIMIT " + top.Groups[2].Value;
            }
            // (select top n ...): LIMIT n before the sub-select's closing parenthesis
            while ((top = SubTop.Match(s)).Success)
            {
                int close = top.Index + top.Length;
                for (int depth = 1; close < s.Length; close++)
                {
                    if (s[close] == '\'') close = s.IndexOf('\'', close + 1);
                    else if (s[close] == '(') depth++;
                    else if (s[close] == ')' && --depth == 0) break;
                }
                s = s.Substring(0, top.Index) + top.Groups[1].Value + s.Substring(top.Index + top.Length, close - top.Index - top.Length) + " LIMIT " + top.Groups[2].Value + s.Substring(close);
            }
            return s;
        }

        /// <summary>Hands the SqlParameters (or any IDataParameter) on to the SQLite command.</summary>
        public static void AddParameters(DbCommand command, IEnumerable<IDataParameter> parameters)
        {
            if (parameters == null) return;
            foreach (IDataParameter p in parameters)
            {
                if (p == null) continue;
                string name = p.ParameterName.StartsWith("@") || p.ParameterName.StartsWith(":") ? p.ParameterName : "@" + p.ParameterName;
                // SQL Server takes a parameter's name without case: each spelling of it in the statement becomes the one given
                command.CommandText = Regex.Replace(command.CommandText, Regex.Escape(name) + @"\b", name, RegexOptions.IgnoreCase);
                object value = p.Value ?? DBNull.Value;
                if (value is Guid) value = value.ToString().ToUpperInvariant();
                command.Parameters.Add(new SqliteParameter(name, value));
            }
        }
    }
}
