using Ufida.T.BAP.BusinessApplication.Util.SyncReference;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.PR.BE
{
    /// <summary>
    /// 刷新引用属性工厂类
    /// </summary>
    public static class SyncReferenceFactory
    {
        /// <summary>
        /// 刷新引用属性接口的实例化
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public static ISyncReference GetInstance(Ufida.T.EAP.Domains.DTO dto)
        {
            // Dispatch is by the runtime type's simple name, so a subclass with another name is
            // not matched.
            string className = dto.GetType().Name;
            switch (className)
            {
                case "SalesPromotionDTO":
                case "SalesPromotionDetailDTO":
                case "SalesPromotionSubsDetailDTO":
                case "SalesPromotionMultDetailDTO":
                    return new SalesPromotionSysncReference() as ISyncReference;
                default:
                    // Any other DTO type raises a BusinessException with code "PR_UA_00029".
                    throw new BusinessException("PR_UA_00029");
            }
        }
    }
}
