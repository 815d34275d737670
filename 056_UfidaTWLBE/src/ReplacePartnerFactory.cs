/*
 * Hands out a new AbstractReplacePartner on every call, with no module-specific choice.
 */
using Ufida.T.AA.DTO;

namespace Ufida.T.WL.BE
{
    public static class ReplacePartnerFactory
    {
        // 根据具体业务模块指定
        public static AbstractReplacePartner GetInstance()
        {
            return new AbstractReplacePartner();
        }
    }
}
