using Ufida.T.SM.VoucherSetting.DTO;

namespace Ufida.T.SM.VoucherSetting.Interface
{
    public interface IVoucherTypeService
    {
        string GetNewAutoCode(string voucherTypeCode, Ufida.T.EAP.Domains.DTO voucherDto);

        VoucherTypeDTO FindFirst(out int totalCount, VoucherTypeDTO dto, string whereOql, int level);
    }
}
