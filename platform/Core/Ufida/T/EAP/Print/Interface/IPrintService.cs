/*
 * Declares finding a voucher's default print template by voucher name.
 */
using Ufida.T.EAP.Print.DTO;

namespace Ufida.T.EAP.Print.Interface
{
    /// <summary>打印服务</summary>
    public partial interface IPrintService
    {
        PrintTemplateDTO GetDefaultTemplateByName(string voucherName);
    }
}
