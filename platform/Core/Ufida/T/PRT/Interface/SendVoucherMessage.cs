/*
 * Captures one voucher DTO, its voucher-type code and a SendState at construction. Execute later
 * passes all three to the IVoucherMessageRule service from ServiceFactory, so nothing is sent
 * until Execute is called.
 */
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Domains;
using Ufida.T.SM.MessageCenter.DTO;
using Ufida.T.SM.MessageCenter.Interface;

namespace Ufida.T.PRT.Interface
{
    /// <summary>Hands a voucher's message to the message rules of its voucher type.</summary>
    public class SendVoucherMessage
    {
        private readonly DTO dto;
        private readonly string voucherTypeCode;
        private readonly SendState state;

        public SendVoucherMessage(DTO dto, string voucherTypeCode, SendState state, string extend)
        {
            this.dto = dto;
            this.voucherTypeCode = voucherTypeCode;
            this.state = state;
        }

        public void Execute()
        {
            // The service is looked up here on each call, not once in the constructor.
            ServiceFactory.getService<IVoucherMessageRule>().SendMessage(voucherTypeCode, state, dto);
        }
    }
}
