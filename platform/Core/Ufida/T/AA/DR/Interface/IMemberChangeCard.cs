/*
 * Declares how a card-change record is built from a member and then saved.
 */
using System;
using System.Collections.Generic;

namespace Ufida.T.AA.DR.Interface
{
    public interface IMemberChangeCard
    {
        Ufida.T.AA.DR.DTO.MemberChangeCardDTO GetInstance(Ufida.T.AA.DR.DTO.MemberDTO member);
        void Create(Ufida.T.AA.DR.DTO.MemberChangeCardDTO dto);
    }
}
