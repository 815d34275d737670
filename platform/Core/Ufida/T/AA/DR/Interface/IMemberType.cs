/*
 * Declares member-type lookups by id, by OQL or by name, plus a bulk lookup that attaches the
 * rules valid on a voucher date.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;

namespace Ufida.T.AA.DR.Interface
{
    public interface IMemberType
    {
        MemberTypeDTO FindById(object id);
        void Create(MemberTypeDTO dto);
        System.Collections.IList FindList(string selectedFields, string whereOql);
        MemberTypeDTO FindByIdNoAuth(object id);
        IList<MemberTypeDTO> FindListByVoucherDate(IList<object> idList, DateTime voucherDate);
        object GetMemberTypeIdByMemberTypeName(string name);
    }
}
