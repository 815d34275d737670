/*
 * Returns a new DefaultReplacePartner on every call, so each caller gets a fresh field list.
 */
namespace Ufida.T.RE.BE
{
    /// <summary>
    /// 创建实体工厂
    /// </summary>
    public static class ReplacePartnerFactory
    {
        public static AbstractReplacePartner GetInstance()
        {
            return new DefaultReplacePartner();
        }
    }
}
