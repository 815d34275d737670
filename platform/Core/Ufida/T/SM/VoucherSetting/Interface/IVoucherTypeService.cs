using Ufida.T.EAP.Domains;

namespace Ufida.T.SM.VoucherSetting.Interface
{
    public interface IVoucherTypeService
    {
        string GetNewAutoCode(string voucherTypeCode, DTO voucherDto);
    }
}
