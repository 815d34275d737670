/*
 * Declares two times-card calls; the dictionary's object keys are compared by their own Equals and
 * GetHashCode.
 */
using System;
using System.Collections.Generic;

namespace Ufida.T.RE.Interface
{
    public interface ITimesCardDetail
    {
        void CreateTimesCardDetail(object voucherId, Ufida.T.EAP.Domains.EnumItem voucherType);
        void SubstractTimesById(Dictionary<object, List<Ufida.T.AA.DR.DTO.TimesCardDTO>> timesCards);
    }
}
