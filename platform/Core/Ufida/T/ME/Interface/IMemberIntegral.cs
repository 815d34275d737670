using System;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;

namespace Ufida.T.ME.Interface
{
    public interface IMemberIntegral
    {
        decimal CalculateMemberIntegralMultiples(DateTime voucherDate, MemberDTO member);
        decimal CalculatePerDetailIntegral(MemberTypeDTO memberType, InventoryDTO inventory, decimal? price);
    }
}
