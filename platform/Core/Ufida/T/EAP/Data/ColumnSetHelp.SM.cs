// Stand-in (037): the members of ColumnSetHelp that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System.Data.SqlClient;
using System;
using Ufida.T.EAP.Dal;

namespace Ufida.T.EAP.Data
{
    public static partial class ColumnSetHelp
    {
        public static dynamic GetSelectFieldsByColumnSet(params object[] args) { return null; }
    }
}
