namespace Ufida.T.PR.BE
{
    /// <summary>
    /// 伙伴合并工厂类
    /// </summary>
    public static class ReplacePartnerFactory
    {
        /// <summary>
        /// 抽象伙伴合并实例化
        /// </summary>
        /// <returns></returns>
        public static AbstractReplacePartner GetInstance()
        {
            // A new instance is returned on every call; no instance is shared.
            return new DefaultReplacePartner();
        }
    }
}
