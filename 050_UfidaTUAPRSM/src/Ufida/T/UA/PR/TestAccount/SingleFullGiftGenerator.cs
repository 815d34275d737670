/*
 * Builds one single-item quantity-gift promotion per GenerateEntity call as test data and saves it
 * through iSalesPromotionService. After the header is filled, GenerateB gives each inherited
 * detail row a new ID, a growing quantity threshold and one gift item. GenerateMult then walks
 * those same rows' MultDetails and alternates their additional price between none and a random
 * amount. The two steps must run in that order, because GenerateMult iterates dto.Details as
 * GenerateB left them, and Create comes last.
 */
using System;
using System.Collections.Generic;

using Ufida.T.EAP.Domains;
using Ufida.T.BAP.Test.TestAccount;
using Ufida.T.PR.DTO;
using Ufida.T.BAP.Base;

namespace Ufida.T.UA.PR.TestAccount
{
    public class SingleFullGiftGenerator : SalesPromotionGenerator
    {
        public override void Generate(EntityGenerateDescription description)
        {
            base.Generate(description);
        }

        public override void GenerateEntity(EntityGenerateDescription description, int index, EnumObj enumPromotionType, System.Collections.IList listMemberType, System.Collections.IList listStore, EnumObj enumPromotionObject, EnumObj enumPMeetCondition, EnumObj enumDiscountWay, EnumObj enumCashBackWay, System.Collections.IList listInventory, System.Collections.IList listInventoryClass, EnumObj enumCorpBrand)
        {
            SalesPromotionDTO dto = new SalesPromotionDTO();
            dto.Status = DTOStatus.Valid;
            Helper.SetDTOPro(dto, index, description.EntityName);
            GetHeadDto(ref dto, listMemberType, listStore, description, index);
            //销售促销设置
            dto.PromotionType = enumPromotionType.Items[5];//单品满件赠
            dto.PromotionObject = enumPromotionObject.Items[index % 3];
            dto.MeetCondition = enumPMeetCondition.Items[1];
            dto.IsMemberDiscount = false;
            dto.IsMemberIntegral = false;
            this.GenerateB(ref dto, listInventory, listInventoryClass, enumCorpBrand);
            // Runs after GenerateB so its loops see the detail rows and IDs that GenerateB has
            // just set.
            this.GenerateMult(ref dto, listInventory, listInventoryClass, enumCorpBrand);
            iSalesPromotionService.Create(dto);
        }

        public override void GenerateB(ref SalesPromotionDTO dto, System.Collections.IList listInventory, System.Collections.IList listInventoryClass, EnumObj enumCorpBrand)
        {
            base.GenerateB(ref dto, listInventory, listInventoryClass, enumCorpBrand);          
            for (int i = 0; i < dto.Details.Count; i++)
            {
                SalesPromotionDetailDTO subDto = dto.Details[i];               
                // Overwrites any ID the row already holds with a fresh one.
                subDto.ID = ObjectID.NewObjectID();
                // Thresholds rise with row position. A random 3 on the second row (i = 1) gives 6.
                subDto.QuantityMeet = Helper.RandomCount(1, 10) * (i + 1);
                subDto.GiftItem = 1;
            }          
        }

        public override void GenerateMult(ref SalesPromotionDTO dto, System.Collections.IList listInventory, System.Collections.IList listInventoryClass, EnumObj enumCorpBrand)
        {          
            base.GenerateMult(ref dto, listInventory, listInventoryClass, enumCorpBrand);
            //介数
            for (int i = 0; i < dto.Details.Count; i++)
            {
                SalesPromotionDetailDTO subDto = dto.Details[i];
                //单品
                for (int j = 0; j < subDto.MultDetails.Count; j++)
                {
                    SalesPromotionMultDetailDTO subDto2 = subDto.MultDetails[j];
                    // Even positions get no additional price and odd ones get a RandomCount(1, 20)
                    // amount. For example, j = 0 is null, j = 1 is priced and j = 2 is null again.
                    if (j % 2 == 0)
                        subDto2.AdditionalPrice = null;
                    else
                        subDto2.AdditionalPrice = Convert.ToDecimal(Helper.RandomCount(1, 20));
                }
            }
           
        }
    }
}
