/*
 * Carries one data source's connection details as a serializable object. Every property is a plain
 * auto-property with no checks, and DbType takes the Dict enum.
 */
using System;
using Ufida.T.EAP.Dict;

namespace Ufida.T.EAP.Interface
{
    /// <summary>A data source: database kind, server, database (instance), login.</summary>
    [Serializable]
    public class DBInfo
    {
        public string DataSource { get; set; }
        public DBType DbType { get; set; }
        public string DbServer { get; set; }
        public string DbInstance { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public int MaxConnection { get; set; }
        public bool LocalMachine { get; set; }
    }
}
