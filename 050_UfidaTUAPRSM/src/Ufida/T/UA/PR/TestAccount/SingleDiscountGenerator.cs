/*
 * Builds one limited single-item discount promotion per GenerateEntity call as test data and saves
 * it through iSalesPromotionService. The header is filled via Helper.SetDTOPro and GetHeadDto,
 * then given a fixed type and discount way plus a promotion object that cycles with index.
 * GenerateB then sets a random rate on each inherited detail row before Create is called, so the
 * saved record carries per-row rates and no overall rate.
 */
using System;
using System.Collections.Generic;

using Ufida.T.EAP.Domains;
using Ufida.T.BAP.Test.TestAccount;
using Ufida.T.PR.DTO;
using Ufida.T.BAP.Base;

namespace Ufida.T.UA.PR.TestAccount
{
    public class SingleDiscountGenerator : SalesPromotionGenerator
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
            dto.PromotionType = enumPromotionType.Items[0];//限量单品折扣
            // Index 5 gives 5 % 3 = 2, so Items[2]. Consecutive indexes rotate through the first
            // three objects.
            dto.PromotionObject = enumPromotionObject.Items[index % 3];
            dto.DiscountWay = enumDiscountWay.Items[0];//整操折扣
            // Explicitly null so the saved header has no overall rate alongside the per-row rates
            // set in GenerateB.
            dto.OverallDiscountRate = null;
            dto.IsMemberDiscount = false;
            dto.IsMemberIntegral = false;
            this.GenerateB(ref dto, listInventory, listInventoryClass, enumCorpBrand);
            iSalesPromotionService.Create(dto);
        }

        public override void GenerateB(ref SalesPromotionDTO dto, System.Collections.IList listInventory, System.Collections.IList listInventoryClass, EnumObj enumCorpBrand)
        {
            base.GenerateB(ref dto, listInventory, listInventoryClass, enumCorpBrand);            
            // Only touches rows the inherited GenerateB already added; with no rows, nothing is
            // set.
            for (int i = 0; i < dto.Details.Count; i++)
            {
                SalesPromotionDetailDTO subDto = dto.Details[i];             
                // Goes through double and back to decimal, so a draw of 25 yields 0.25m.
                subDto.DiscountRate = Convert.ToDecimal(Convert.ToDouble(Helper.RandomCount(0, 100)) / Convert.ToDouble(100));
            }
        }

      
    }
}
