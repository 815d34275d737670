using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.BAP.Base
{
    /// <summary>业务上下文：当前请求的登录用户。</summary>
    public class BusinessContext
    {
        public static BusinessContext Current { get { return new BusinessContext(); } }

        public UserInfo UserInfo { get { return TPContext.Current.User; } }
    }
}
