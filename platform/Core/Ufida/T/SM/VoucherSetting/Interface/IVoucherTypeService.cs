using Ufida.T.SM.VoucherSetting.DTO;

namespace Ufida.T.SM.VoucherSetting.Interface
{
    public interface IVoucherTypeService
    {
        string GetNewAutoCode(string voucherTypeCode, Ufida.T.EAP.Domains.DTO voucherDto);
        void DoCodeConcurrent(string voucherTypeCode, Ufida.T.EAP.Domains.DTO voucherDto);
        void DoBreakNumberCode(string voucherTypeCode, Ufida.T.EAP.Domains.DTO voucherDto);
        VoucherTypeDTO GetCodeRule(string voucherTypeCode);
    }
}
