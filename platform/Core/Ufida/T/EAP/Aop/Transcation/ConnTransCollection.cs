using System;
using System.Collections.Generic;
using System.Data;

namespace Ufida.T.EAP.Aop.Transcation
{
    /// <summary>交易级上下文（CallContext "c_o_n_n_trans"）里的连接与事务</summary>
    public class ConnTransCollection
    {
        public List<ConnTranPair> items = new List<ConnTranPair>();
        public bool expired;
    }

    public class ConnTranPair
    {
        public string DsName { get; set; }
        public IDbConnection Conn { get; set; }
        public IDbTransaction Tran { get; set; }
    }

    [Serializable]
    public class AopTransactionException : Exception
    {
        public AopTransactionException(string message) : base(message) { }
    }
}
