/*
 * Maps a DTO's runtime type name to the ISyncReference implementation that fills its reference
 * properties; SyncReferenceHelper calls it with a voucher head or with the first detail row.
 */
using Ufida.T.EAP.Domains;
using Ufida.T.BAP.BusinessApplication.Util.SyncReference;
using Ufida.T.ME.DTO;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Dal;

namespace Ufida.T.ME.BE
{
    using DTO = Ufida.T.EAP.Domains.DTO;

    public static class SyncReferenceFactory
    {
        public static ISyncReference GetInstance(DTO dto)
        {
            string name = dto.GetType().Name;
            // Only the simple type name is matched, and exactly four names are recognised. Any
            // other name, including a subclass's name, throws BusinessException DR_UA_00029.
            switch (name)
            {
                case "IntegralForGiftDTO":
                    return new IntegralForGiftSysncReference();
                case "IntegralForStorageDTO":
                    return new IntegralForStorageSysncReference();
                case "MemberStorageDTO":
                    return new MemberStorageSysncReference();
                case "ProjectStorageVoucherDTO":
                    return new ProjectStorageSysncReference();
                default:
                    throw new BusinessException("DR_UA_00029");
            }
        }

    }
}
