/*
 * Creates member records up to the count requested in a generation description, continuing the
 * numbering after the members already present. It loads lists of non-system member types,
 * partners, salespeople and enabled districts once. Each member then gets a member type, person
 * and district picked from those lists in rotation by index, and is saved through the member
 * service. A failure on one member is logged and the loop moves on; a failure while counting or
 * loading the lists ends the run after logging.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Ufida.T.BAP.Test.TestAccount;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Domains;
using Ufida.T.AA.DR.Interface;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.AA.Interface;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;

namespace Ufida.T.UA.AA.DR.TestAccount
{
    public class MemberGenerator : AbstractEntityGenerator
    {
        private IEnumService iEnumService;
        private IMemberType iMemberTypeService;
        private IMember iMemberService;

        private IPartnerService iPartnerService;
        private IPersonService iPersonService;
        private IDistrictService iDistrictService;

        public MemberGenerator()
        {
            iEnumService = ServiceFactory.getService<IEnumService>();
            iMemberTypeService = ServiceFactory.getService<IMemberType>();
            iMemberService = ServiceFactory.getService<IMember>();

            iPartnerService = ServiceFactory.getService<IPartnerService>();
            iPersonService = ServiceFactory.getService<IPersonService>();
            iDistrictService = ServiceFactory.getService<IDistrictService>();
        }

        #region IEntityGenerator 成员

        public override void Generate(EntityGenerateDescription description)
        {
            Helper.LogHelper logHelper = Helper.GetLogHelper(description);
            try
            {
                // Counts all members; with 3 existing and GenerateCount 10, the loop below creates
                // indexes 3 through 9.
                int currentCount = DTOPersister.GetCount(new MemberDTO(), "1=1");
                if (currentCount >= description.GenerateCount)
                {
                    logHelper.Write("已经存在数据，不需要再生成");
                    return;
                }

                IList listMemberType = iMemberTypeService.FindList(" id,code,name,isneedpwd,initpassword,validityperiod ", " IsSystem = 0 ");
                IList listPartner = iPartnerService.FindList(" id,code,name ", " (PartnerType.code='01' or PartnerType.code='02') and disabled=0 ");
                IList listPerson = iPersonService.FindList(" id,code,name ", " IsSalesman=1 and disabled=0 ");
                IList listDistrict = iDistrictService.FindList(" id,code,name ", " disabled=0 ");

                EnumObj itemMemberType = iEnumService.getEnumByName("DR_MemberState");

                // Each index runs in its own try, so one failed create does not stop the remaining
                // indexes.
                for (int i = currentCount; i < description.GenerateCount; i++)
                {
                    try
                    {
                        GenerateEntity(description, i, listMemberType, listPartner, listPerson, listDistrict, itemMemberType);
                        WriteLog(description, i);
                    }
                    catch (Exception e)
                    {
                        Helper.HandleException(description, e);
                    }
                }
            }
            catch (Exception ex) {
                Helper.HandleException(description, ex);
            }
        }

        private void GenerateEntity(EntityGenerateDescription description, int index,
            IList listMemberType, IList listPartner, IList listPerson, IList listDistrict, EnumObj itemsMemberState)
        {
            MemberDTO dto = new MemberDTO();
            dto.Status = DTOStatus.New;
            // Code and Name become the prefix plus the index, and the card code is the bare index.
            Helper.SetDTOPro(dto,index,"会员");

            dto.CardCode = index.ToString();

            // Lookups rotate by index modulo list size: with 3 member types, index 7 takes the one
            // at position 1. An empty list makes the modulo throw, which the caller logs for that
            // index.
            MemberTypeDTO memberTypeDTO = listMemberType[index % listMemberType.Count] as MemberTypeDTO;
            dto.MemberType = memberTypeDTO;
            dto.IdmemberType = memberTypeDTO.ID;

            // The member carries the type's initial password only when the type requires one.
            if (memberTypeDTO.IsNeedPwd)
                dto.Password = memberTypeDTO.InitPassword;

            // Even indexes are enabled and odd ones disabled.
            dto.SetDynamicFieldValue("isEnabled", index % 2 == 0);
            dto.EffectiveDate = DateTime.Now;
            dto.CardPrintDate = DateTime.Now;

            PersonDTO personDTO = listPerson[index % listPerson.Count] as PersonDTO;
            dto.Person = personDTO;
            dto.Idperson = personDTO.ID;

            DistrictDTO districtDTO = listDistrict[index % listDistrict.Count] as DistrictDTO;
            dto.District = districtDTO;
            dto.Iddistrict = districtDTO.ID;

            dto.OpenIntegral = 1000;

            iMemberService.Create(dto);
        }

        /// <summary>
        /// Returns a plain DTO rather than a MemberDTO.
        /// </summary>
        public override DTO InstanceHeader()
        {
            return new DTO();
        }

        public override DTO InstanceDetail()
        {
            return new DTO();
        }

        #endregion
    }
}
