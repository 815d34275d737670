using Ufida.T.ARAP.DTO;

// The receipt/payment services (not in the repo): answered by the service stand-in.
namespace Ufida.T.ARAP.Interface
{
    public interface IArapReceivePayment
    {
        ArapReceivePaymentDTO GetInstance(string busiTypeID);
        ArapReceivePaymentDetailDTO GetInstanceDetail();
        void Create(ArapReceivePaymentDTO dto);
        void Divide(ArapReceivePaymentDTO dto);
    }

    public interface IArapCommon
    {
        void submit(string voucherTypeCode, Ufida.T.EAP.Domains.DTO dto);
    }
}
