/*
 * Builds one whole-order stepped cash-back promotion per GenerateEntity call as test data and
 * saves it through iSalesPromotionService. After the header is filled, GenerateB defers to the
 * inherited row logic. GenerateSubs then appends exactly five tier rows, each with an amount
 * threshold and a cash-back amount that both grow with tier number. Create runs last, so the tiers
 * are saved with the header.
 */
using System.Collections.Generic;

using Ufida.T.EAP.Domains;
using Ufida.T.BAP.Test.TestAccount;
using Ufida.T.PR.DTO;
using Ufida.T.BAP.Base;

namespace Ufida.T.UA.PR.TestAccount
{
    public class TrussFullCashBackGenerator : SalesPromotionGenerator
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
            dto.PromotionType = enumPromotionType.Items[3];//整单递增返现
            dto.PromotionObject = enumPromotionObject.Items[index % 3];
            dto.MeetCondition = enumPMeetCondition.Items[1];
            dto.CashBackWay = enumCashBackWay.Items[1];
            dto.IsMemberDiscount = false;
            dto.IsMemberIntegral = false;
            this.GenerateB(ref dto, listInventory, listInventoryClass, enumCorpBrand);
            // Adds the five tiers after the inherited detail rows are in place and before the
            // record is saved.
            this.GenerateSubs(ref dto, listInventory, listInventoryClass, enumCorpBrand);
            iSalesPromotionService.Create(dto);
        }

        public override void GenerateB(ref SalesPromotionDTO dto, System.Collections.IList listInventory, System.Collections.IList listInventoryClass, EnumObj enumCorpBrand)
        {
            base.GenerateB(ref dto, listInventory, listInventoryClass, enumCorpBrand);  
        }

        /// <summary>
        /// Does not call the inherited GenerateSubs. These five rows are the only ones added here,
        /// on top of whatever SubsDetails already holds.
        /// </summary>
        public override void GenerateSubs(ref SalesPromotionDTO dto, System.Collections.IList listInventory, System.Collections.IList listInventoryClass, EnumObj enumCorpBrand)
        {
            //整单，介数
            for (int i = 0; i < 5; i++)
            {
                SalesPromotionSubsDetailDTO subs = new SalesPromotionSubsDetailDTO();
                subs.Status = DTOStatus.Valid;

                // Reads dto.ID at this moment, so each tier carries whatever ID the header has
                // when GenerateSubs runs.
                subs.IdsalesPromotionDTO = dto.ID;
                // A random 2 on the fourth tier (i = 3) gives 2 × 100 × 4 = 800, so later tiers
                // tend to need larger amounts.
                subs.AmountMeet = Helper.RandomCount(1, 10) * 100 * (i + 1);
                // The cash-back amount also scales by tier. A random 5 on tier i = 3 gives 20.
                subs.DiscountAmount = Helper.RandomCount(1, 10) * (i + 1);
                dto.SubsDetails.Add(subs);
            }
        }
    }
}
