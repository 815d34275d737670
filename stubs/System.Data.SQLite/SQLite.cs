// Stand-in for System.Data.SQLite: the members 017 calls, each handing on to Mono.Data.Sqlite.
using Mono.Data.Sqlite;

namespace System.Data.SQLite
{
    /// <summary>
    /// Only the parameterless constructor exists here, while the library's connection also takes a
    /// connection string in a constructor.
    /// </summary>
    public sealed class SQLiteConnection : IDisposable
    {
        internal readonly SqliteConnection Inner = new SqliteConnection();

        public string ConnectionString { get { return Inner.ConnectionString; } set { Inner.ConnectionString = value; } }
        public ConnectionState State { get { return Inner.State; } }
        public void Open() { Inner.Open(); }
        public void Close() { Inner.Close(); }
        public void Dispose() { Inner.Dispose(); }
        public static void CreateFile(string fileName) { SqliteConnection.CreateFile(fileName); }
    }

    /// <summary>
    /// Only DataSource is kept, and Version=3 is always written after it, while the library's
    /// builder is a DbConnectionStringBuilder with many more keys.
    /// </summary>
    public sealed class SQLiteConnectionStringBuilder
    {
        public string DataSource { get; set; }
        public override string ToString() { return "Data Source=" + DataSource + ";Version=3"; }
    }

    public sealed class SQLiteCommand : IDisposable
    {
        internal readonly SqliteCommand Inner = new SqliteCommand();
        private SQLiteConnection connection;

        public SQLiteConnection Connection { get { return connection; } set { connection = value; Inner.Connection = value == null ? null : value.Inner; } }
        public string CommandText { get { return Inner.CommandText; } set { Inner.CommandText = value; } }
        public int ExecuteNonQuery() { return Inner.ExecuteNonQuery(); }
        public SQLiteDataReader ExecuteReader() { return new SQLiteDataReader(Inner.ExecuteReader()); }
        public void Dispose() { Inner.Dispose(); }
    }

    public sealed class SQLiteDataReader : IDisposable
    {
        private readonly SqliteDataReader inner;
        internal SQLiteDataReader(SqliteDataReader reader) { inner = reader; }

        public int FieldCount { get { return inner.FieldCount; } }
        public bool IsClosed { get { return inner.IsClosed; } }
        public bool Read() { return inner.Read(); }
        public void Close() { inner.Close(); }
        public void Dispose() { inner.Dispose(); }
        public int GetInt32(int i) { return inner.GetInt32(i); }
        public string GetString(int i) { return inner.GetString(i); }
        public object GetValue(int i) { return inner.GetValue(i); }
        public string GetDataTypeName(int i) { return inner.GetDataTypeName(i); }
    }

    public sealed class SQLiteDataAdapter
    {
        private readonly SQLiteCommand command;
        public SQLiteDataAdapter(SQLiteCommand cmd) { command = cmd; }
        public int Fill(DataTable table) { return new SqliteDataAdapter(command.Inner).Fill(table); }
    }
}
