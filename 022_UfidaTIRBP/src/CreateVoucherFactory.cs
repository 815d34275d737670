/*
 * Maps a source DTO to an ICreateVoucher. An exact BEIBankAccountStatementDTO yields null, and any
 * other type, subclasses included, throws.
 */
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using System;
using Ufida.T.BEI.DTO;

namespace Ufida.T.IR.BP
{
    internal class CreateVoucherFactory
    {
        public static ICreateVoucher GetInatnce(EAP.Domains.DTO dto)
        {
            if (dto.GetType() == typeof(BEIBankAccountStatementDTO))
            {
                return null;
            }
            throw new Exception("对账生单工厂异常");
        }
    }
}
