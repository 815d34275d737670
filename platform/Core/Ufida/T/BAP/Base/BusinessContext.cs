using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.BAP.Base
{
    /// <summary>The business context of the call: the current user.</summary>
    public class BusinessContext
    {
        public string AuditProcessTable { get; set; }
        public static BusinessContext Current { get { return new BusinessContext(); } }

        public UserInfo UserInfo { get { return TPContext.Current.User; } }
    }
}
