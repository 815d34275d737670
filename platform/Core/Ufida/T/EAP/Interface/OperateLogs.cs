using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.Interface
{
    /// <summary>The log lines of an operation.</summary>
    [Serializable]
    public class OperateLogs : List<string>
    {
    }
}
