/*
 * Entity service for IntegralSteadCashSettingDTO with one added check, CheckMemberType. That check
 * takes a non-generic IList, so element types are not enforced at compile time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.ME.DTO;
using Ufida.T.ME.DTO.MemberMBDTO;
using Ufida.T.SA.DTO;

namespace Ufida.T.ME.Interface
{
    public interface IIntegralSteadCashSetting : IBusinessEntityService<IntegralSteadCashSettingDTO>
    {
        void CheckMemberType(System.Collections.IList list);
    }
}
