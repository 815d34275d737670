// Stand-in: the sync tool's shared state, written from its callers in 041 and 042. It sits in Ufida.T.Tool.Sync, the namespace
// around both folders' code, because their files also import Ufida.T.EAP.Aop, whose ContextManager would make the name ambiguous.
using System.Collections.Generic;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.AuxAccounting.DTO;
using Ufida.T.Tool.Sync.DTO;

namespace Ufida.T.Tool.Sync
{
    public static class ContextManager
    {
        public static SyncConfigInfo syncConfigInfo;
        public static List<string> FunctionSelection;
        // a sync's own accounts' auxiliary items: each extraction and each import runs on a new thread of its own (042 SyncServiceHelper)
        [System.ThreadStatic] public static IList<AuxiliaryAccountingDTO> sourceAuxList;
        [System.ThreadStatic] public static IList<AuxiliaryAccountingDTO> targetAuxList;
        public static UserInfo userInfo { get { return TPContext.Current.User; } }
    }
}
