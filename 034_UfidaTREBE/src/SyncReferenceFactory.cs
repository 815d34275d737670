/*
 * Chooses the reference-sync implementation for a DTO by the simple name of its runtime type.
 */
using System;
using Ufida.T.BAP.BusinessApplication.Util.SyncReference;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
namespace Ufida.T.RE.BE
{
    /// <summary>
    /// 引用工厂
    /// </summary>
    public static class SyncReferenceFactory
    {
        /// <summary>
        /// 获取实例
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public static ISyncReference GetInstance(EAP.Domains.DTO dto)
        {
            // Matches GetType().Name only, so a subclass with another name falls to the default
            // case.
            switch (dto.GetType().Name)
            {
                case "RetailSettleDTO":
                case "RetailSettleDetailDTO":
                    return new RetailSettleSysncReference();
                case "ReceiveDetailDTO":
                    return new ReceiveDetailSysncReference();
                case "RetailDTO":
                    // The dynamic field must hold a boxed int 1; another type, such as a long or
                    // the string "1", fails Equals and selects RetailSysncReference.
                    if (dto.GetDynamicFieldValue("batchSaleOut") != null &&
                        dto.GetDynamicFieldValue("batchSaleOut").Equals(1))
                    {
                        return new BatchSaleOutSysncReference();
                    }
                    else
                    {
                        return new RetailSysncReference();
                    }

                default:
                    // Any other type name throws a BusinessException with this code.
                    throw new BusinessException("DR_UA_00029");
            }
        }
    }
}
