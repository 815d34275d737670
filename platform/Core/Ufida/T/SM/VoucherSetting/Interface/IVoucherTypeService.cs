
namespace Ufida.T.SM.VoucherSetting.Interface
{
    public interface IVoucherTypeService
    {
        string GetNewAutoCode(string voucherTypeCode, Ufida.T.EAP.Domains.DTO voucherDto);
    }
}
