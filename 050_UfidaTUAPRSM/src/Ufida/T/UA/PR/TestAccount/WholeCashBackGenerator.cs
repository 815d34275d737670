/*
 * Builds one whole-order cash-back promotion per GenerateEntity call as test data and saves it
 * through iSalesPromotionService. The header gets a fixed type, meet condition and cash-back way;
 * no promotion object is set here. GenerateB then appends exactly five detail rows, each with a
 * growing amount threshold and cash-back amount. Create runs once those rows are in place.
 */
using System.Collections.Generic;

using Ufida.T.EAP.Domains;
using Ufida.T.BAP.Test.TestAccount;
using Ufida.T.PR.DTO;
using Ufida.T.BAP.Base;

namespace Ufida.T.UA.PR.TestAccount
{
    public class WholeCashBackGenerator : SalesPromotionGenerator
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
            dto.PromotionType = enumPromotionType.Items[2];//整单相加
            dto.MeetCondition = enumPMeetCondition.Items[1];
            dto.CashBackWay = enumCashBackWay.Items[1];
            dto.IsMemberDiscount = false;
            dto.IsMemberIntegral = false;
            this.GenerateB(ref dto, listInventory, listInventoryClass, enumCorpBrand);
            iSalesPromotionService.Create(dto);
        }

        /// <summary>
        /// Does not call the inherited GenerateB, so these five rows are the only ones this method
        /// adds.
        /// </summary>
        public override void GenerateB(ref SalesPromotionDTO dto, System.Collections.IList listInventory, System.Collections.IList listInventoryClass, EnumObj enumCorpBrand)
        {
            for (int i = 0; i < 5; i++)
            {
                SalesPromotionDetailDTO detail = new SalesPromotionDetailDTO();
                detail.Status = DTOStatus.Valid;
                // Copies the header's ID as it stands now, so each row links to the value dto.ID
                // holds when GenerateB runs.
                detail.IdsalesPromotionDTO = dto.ID;
                // A random 4 on the third row (i = 2) gives 4 × 100 × 3 = 1200. Thresholds are
                // always multiples of 100.
                detail.AmountMeet = Helper.RandomCount(1, 10) * 100 * (i + 1);
                // The cash-back amount scales the same way without the factor of 100. A random 4
                // on row i = 2 gives 12.
                detail.DiscountAmount = Helper.RandomCount(1, 10) * (i + 1);               
                dto.Details.Add(detail);
            }           
        }
    }
}
