using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Ufida.T.EAP.Dal.Base
{
    /// <summary>The named parameters of a statement ("key" binds @key); DBSession takes them as its parameter array.</summary>
    public class DBParameterCollection : List<SqlParameter>
    {
        public static DBParameterCollection Create() { return new DBParameterCollection(); }

        public void Add(string name, DbType type) { Add(new SqlParameter { ParameterName = "@" + name, DbType = type }); }

        public SqlParameter this[string name] { get { return Find(p => p.ParameterName == "@" + name); } }

        public static implicit operator IDataParameter[](DBParameterCollection parameters) { return parameters.ToArray(); }
    }
}
