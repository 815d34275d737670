/*
 * Builds one limited single-item cash-back promotion record per GenerateEntity call as test data
 * and saves it through iSalesPromotionService. The header is filled first, with generic fields
 * from Helper.SetDTOPro and GetHeadDto and then the type-specific choices. The same dto then goes
 * to GenerateB for detail-row values, and Create runs only after both steps, so every value set
 * here is in place when the record is saved.
 */
using System;
using System.Collections.Generic;

using Ufida.T.EAP.Domains;
using Ufida.T.BAP.Test.TestAccount;
using Ufida.T.PR.DTO;
using Ufida.T.BAP.Base;

namespace Ufida.T.UA.PR.TestAccount
{
    public class SingleCashBackGenerator : SalesPromotionGenerator
    {
        /// <summary>
        /// Adds nothing of its own; the whole run is driven by the inherited Generate.
        /// </summary>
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
            dto.PromotionType = enumPromotionType.Items[1];//限量单品返现
            // The promotion object cycles with index. Index 7 gives 7 % 3 = 1, so Items[1]. The
            // enum list needs at least three items.
            dto.PromotionObject = enumPromotionObject.Items[index % 3];
            dto.MeetCondition = enumPMeetCondition.Items[0];
            dto.CashBackWay = enumCashBackWay.Items[0];
            dto.IsMemberIntegral = false;
            dto.IsOriginalPrice = false;
            this.GenerateB(ref dto, listInventory, listInventoryClass, enumCorpBrand);
            iSalesPromotionService.Create(dto);
        }

        public override void GenerateB(ref SalesPromotionDTO dto, System.Collections.IList listInventory, System.Collections.IList listInventoryClass, EnumObj enumCorpBrand)
        {
            base.GenerateB(ref dto, listInventory, listInventoryClass, enumCorpBrand);            
            // Walks whatever detail rows the inherited GenerateB produced and gives each a
            // quantity threshold and a rate. The rate is a RandomCount(0, 100) result divided by
            // 100, so 37 becomes 0.37.
            for (int i = 0; i < dto.Details.Count; i++)
            {
                SalesPromotionDetailDTO subDto = dto.Details[i];               
                // Scaling by i + 1 makes thresholds grow with row position. A random 4 on the
                // third row (i = 2) gives 12.
                subDto.QuantityMeet = Helper.RandomCount(1, 10) * (i + 1);
                subDto.DiscountRate = Convert.ToDecimal(Convert.ToDouble(Helper.RandomCount(0, 100)) / Convert.ToDouble(100));
            }
        }
    }
}
