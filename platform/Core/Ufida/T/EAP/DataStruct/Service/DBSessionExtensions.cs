/*
 * Adapts a name/value dictionary of parameters to the session's count query, which takes an array
 * of data parameters.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Ufida.T.EAP.Dal;

namespace Ufida.T.EAP.DataStruct.Service
{
    /// <summary>Session calls that take their parameters as a name/value dictionary.</summary>
    public static class DBSessionExtensions
    {
        public static int getCount(this DBSession session, string tableName, string where, Dictionary<string, object> parameters)
        {
            // Null counts with no parameters; each entry becomes a SqlParameter of its key and
            // value.
            return session.getCount(tableName, where, (parameters ?? new Dictionary<string, object>()).Select(p => (IDataParameter)new SqlParameter(p.Key, p.Value)).ToArray());
        }
    }
}
