/*
 * Builds one whole-order stepped gift promotion per GenerateEntity call as test data and saves it
 * through iSalesPromotionService. The header gets a fixed type, a cycling promotion object, a
 * header-level amount threshold and a gift count. GenerateB and GenerateSubs then defer to the
 * inherited row logic. The override of GenerateSubs afterwards alternates an additional price
 * across the resulting tier rows, and Create runs last.
 */
using System;
using System.Collections.Generic;

using Ufida.T.EAP.Domains;
using Ufida.T.BAP.Test.TestAccount;
using Ufida.T.PR.DTO;
using Ufida.T.BAP.Base;

namespace Ufida.T.UA.PR.TestAccount
{
    public class TrussFullGiftGenerator : SalesPromotionGenerator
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
            dto.PromotionType = enumPromotionType.Items[7];//整单递增赠
            dto.PromotionObject = enumPromotionObject.Items[index % 3];
            dto.MeetCondition = enumPMeetCondition.Items[1];
            // A random 7 gives a threshold of 700. It is always a multiple of 100.
            dto.AmountMeet = Helper.RandomCount(1, 10) * 100;
            // The gift count comes straight from RandomCount(1, 5).
            dto.GiftItem = Helper.RandomCount(1, 5);
            dto.IsMemberDiscount = false;
            dto.IsMemberIntegral = false;
            this.GenerateB(ref dto, listInventory, listInventoryClass, enumCorpBrand);
            this.GenerateSubs(ref dto, listInventory, listInventoryClass, enumCorpBrand);
            iSalesPromotionService.Create(dto);
        }

        public override void GenerateB(ref SalesPromotionDTO dto, System.Collections.IList listInventory, System.Collections.IList listInventoryClass, EnumObj enumCorpBrand)
        {
            base.GenerateB(ref dto, listInventory, listInventoryClass, enumCorpBrand);
        }

        public override void GenerateSubs(ref SalesPromotionDTO dto, System.Collections.IList listInventory, System.Collections.IList listInventoryClass, EnumObj enumCorpBrand)
        {
            base.GenerateSubs(ref dto, listInventory, listInventoryClass, enumCorpBrand);           
            // Walks every tier row present after the inherited GenerateSubs, including any that
            // existed before it ran.
            for (int i = 0; i < dto.SubsDetails.Count; i++)
            {
                SalesPromotionSubsDetailDTO subs = dto.SubsDetails[i];
                // Even-indexed tiers get no additional price and odd ones get a RandomCount(1, 20)
                // amount, so tier 0 is unpriced, tier 1 priced, tier 2 unpriced.
                if (i % 2 == 0)
                    subs.AdditionalPrice = null;
                else
                    subs.AdditionalPrice = Convert.ToDecimal(Helper.RandomCount(1, 20));
            }
        }
    }
}
