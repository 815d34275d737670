/*
 * Declares the five voucher generation steps: Valid, GetDTO, SetDTO, Create and Callback.
 * CreateVoucherOperate has matching members but does not declare this interface.
 */
using Ufida.T.EAP.Domains;
using Ufida.T.IR.DTO;

namespace Ufida.T.IR.BP
{
    public interface ICreateVoucher
    {
        void Valid(EAP.Domains.DTO fromDTO, IRReconciliationSchemeDTO reconciliationSchemeDTO);

        EAP.Domains.DTO GetDTO(EAP.Domains.DTO fromDTO, IRReconciliationSchemeDTO schemeDTO);

        void SetDTO(EAP.Domains.DTO fromDTO, EAP.Domains.DTO toDTO, IRReconciliationSchemeDTO schemeDTO);

        void Create(EAP.Domains.DTO toDTO);

        void Callback(EAP.Domains.DTO fromDTO, EAP.Domains.DTO toDTO, IRReconciliationSchemeDTO schemeDTO);
    }
}
