/*
 * Builds one preset-amount single-item reduction promotion per GenerateEntity call as test data
 * and saves it through iSalesPromotionService. GenerateB appends exactly five detail rows, each
 * with a new ID and a growing amount threshold, without calling the inherited row logic.
 * GenerateMult runs the inherited logic over those rows and then gives every MultDetails entry a
 * reduction amount that grows with its position. Create runs last, after both row steps.
 */
using System.Collections.Generic;

using Ufida.T.EAP.Domains;
using Ufida.T.BAP.Test.TestAccount;
using Ufida.T.PR.DTO;
using Ufida.T.BAP.Base;

namespace Ufida.T.UA.PR.TestAccount
{
    public class WholeFullSingleDiscountGenerator : SalesPromotionGenerator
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
            dto.PromotionType = enumPromotionType.Items[4];//预设金额/单品立减
            // Index 4 gives 4 % 3 = 1, so Items[1]. The object rotates with consecutive indexes.
            dto.PromotionObject = enumPromotionObject.Items[index % 3];
            dto.MeetCondition = enumPMeetCondition.Items[1];
            dto.CashBackWay = enumCashBackWay.Items[1];
            dto.IsMemberDiscount = false;
            dto.IsMemberIntegral = false;
            this.GenerateB(ref dto, listInventory, listInventoryClass, enumCorpBrand);
            this.GenerateMult(ref dto, listInventory, listInventoryClass, enumCorpBrand);
            iSalesPromotionService.Create(dto);
        }

        /// <summary>
        /// Sets only an amount threshold per row; the reduction amounts are set on the MultDetails
        /// entries in GenerateMult.
        /// </summary>
        public override void GenerateB(ref SalesPromotionDTO dto, System.Collections.IList listInventory, System.Collections.IList listInventoryClass, EnumObj enumCorpBrand)
        {
            //整单，介数
            for (int i = 0; i < 5; i++)
            {
                SalesPromotionDetailDTO detail = new SalesPromotionDetailDTO();
                detail.Status = DTOStatus.Valid;
                // Each row gets its own fresh ID before GenerateMult walks the rows.
                detail.ID = ObjectID.NewObjectID();
                detail.IdsalesPromotionDTO = dto.ID;
                // A random 5 on the fifth row (i = 4) gives 5 × 100 × 5 = 2500.
                detail.AmountMeet = Helper.RandomCount(1, 10) * 100 * (i + 1);
                dto.Details.Add(detail);
            }           
        }

        public override void GenerateMult(ref SalesPromotionDTO dto, System.Collections.IList listInventory, System.Collections.IList listInventoryClass, EnumObj enumCorpBrand)
        {          
            // The inherited GenerateMult runs first, so the loops below see the MultDetails it
            // left on each row; a row with none is skipped.
            base.GenerateMult(ref dto, listInventory, listInventoryClass, enumCorpBrand);           
            //介数
            for (int i = 0; i < dto.Details.Count; i++)
            {
                SalesPromotionDetailDTO subDto = dto.Details[i];
                //单品
                for (int j = 0; j < subDto.MultDetails.Count; j++)
                {
                    SalesPromotionMultDetailDTO subDto2 = subDto.MultDetails[j];
                    // Grows with entry position, not row position. A random 3 on the second entry
                    // (j = 1) gives 600, whatever row it sits in.
                    subDto2.DiscountAmount = Helper.RandomCount(1, 10) * 100 * (j + 1);
                }
            }          
        }
    }
}
