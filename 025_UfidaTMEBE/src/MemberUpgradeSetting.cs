/*
 * Guards member upgrade settings before they are saved. Validate rejects a setting whose target
 * member type equals its source type. For new or updated records it also rejects a source and
 * target pair that already exists. Create and Update run the base validation before the base save.
 */
using Ufida.T.AA.DR.DTO;
using Ufida.T.BAP.BusinessApplication.Voucher;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using System;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.AA.DTO;
using Ufida.T.ME.DTO;

namespace Ufida.T.ME.BE
{
    using DTO = Ufida.T.EAP.Domains.DTO;
    public class MemberUpgradeRecord: BusinessVoucherTemplate<MemberUpgradeRecordDTO>
    {
    }

    public class MemberUpgradeSetting : BusinessVoucherTemplate<MemberUpgradeSettingDTO>
    {
        protected override void Validate()
        {
            // Both IDs are compared as text, ignoring case, so equal values raise error 00001
            // before any database check runs.
            if (DTO.IdafterMemType.ToString().Equals(DTO.IdbeforeMemType.ToString(), StringComparison.OrdinalIgnoreCase))
                throw new BusinessException("ME_MemberUpgrade_Error_00001");
            NewDTOPersister persister = new NewDTOPersister();
            OqlCommand oqlCommand = new OqlCommand();
            // The uniqueness check covers the two type IDs together, so a second setting with the
            // same source and target pair fails with error 00002; records in other states skip it.
            oqlCommand.OPathStr = "idafterMemType,idbeforeMemType";
            if ((this.DTO as DTO).Status == DTOStatus.New)
            {
                if(persister.CheckUnqueForCreate(this.DTO as DTO,oqlCommand))
                    throw new BusinessException("ME_MemberUpgrade_Error_00002");
            }
            if ((this.DTO as DTO).Status == DTOStatus.Update)
            {
                if (persister.CheckUnqueForUpdate(this.DTO as DTO, oqlCommand))
                    throw new BusinessException("ME_MemberUpgrade_Error_00002");
            }
            base.Validate();
        }
        protected override void Create()
        {
            base.Validate();
            base.Create();
        }
        protected override void Update()
        {
            base.Validate();
            base.Update();
        }
    }
}
