/*
 * Builds one whole-order quantity-gift promotion per GenerateEntity call as test data and saves it
 * through iSalesPromotionService. GenerateB appends exactly five detail rows, each with its own
 * new ID, a growing amount threshold and one gift item, without calling the inherited row logic.
 * GenerateMult then runs the inherited logic over those rows, clears the header's promotion object
 * and alternates an additional price across every row's MultDetails. Create runs last, so the
 * saved record has a null promotion object even though Items[0] is set earlier.
 */
using System;
using System.Collections.Generic;

using Ufida.T.EAP.Domains;
using Ufida.T.BAP.Test.TestAccount;
using Ufida.T.PR.DTO;
using Ufida.T.BAP.Base;

namespace Ufida.T.UA.PR.TestAccount
{
    public class WholeFullGiftGenerator : SalesPromotionGenerator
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
            dto.PromotionType = enumPromotionType.Items[6];//整单满件赠
            // Always the first object regardless of index. It stays set only until GenerateMult
            // clears it.
            dto.PromotionObject = enumPromotionObject.Items[0];
            dto.MeetCondition = enumPMeetCondition.Items[1];
            dto.IsMemberDiscount = false;
            dto.IsMemberIntegral = false;
            this.GenerateB(ref dto, listInventory, listInventoryClass, enumCorpBrand);
            this.GenerateMult(ref dto, listInventory, listInventoryClass, enumCorpBrand);
            iSalesPromotionService.Create(dto);
        }

        public override void GenerateB(ref SalesPromotionDTO dto, System.Collections.IList listInventory, System.Collections.IList listInventoryClass, EnumObj enumCorpBrand)
        {
            //整单，介数
            for (int i = 0; i < 5; i++)
            {
                SalesPromotionDetailDTO detail = new SalesPromotionDetailDTO();
                detail.Status = DTOStatus.Valid;                
                // Each row gets a fresh ID here, before GenerateMult walks the rows.
                detail.ID = ObjectID.NewObjectID();
                detail.IdsalesPromotionDTO = dto.ID;
                // A random 6 on the second row (i = 1) gives 6 × 100 × 2 = 1200.
                detail.AmountMeet = Helper.RandomCount(1, 10) * 100 * (i + 1);               
                detail.GiftItem = 1;
                dto.Details.Add(detail);
            }           
        }

        public override void GenerateMult(ref SalesPromotionDTO dto, System.Collections.IList listInventory, System.Collections.IList listInventoryClass, EnumObj enumCorpBrand)
        {          
            base.GenerateMult(ref dto, listInventory, listInventoryClass, enumCorpBrand);
            // The inherited GenerateMult runs while PromotionObject is still Items[0]. It is
            // nulled only afterwards, so the saved header carries no promotion object.
            dto.PromotionObject = null;//整单
            //介数
            for (int i = 0; i < dto.Details.Count; i++)
            {
                SalesPromotionDetailDTO subDto = dto.Details[i];
                //单品
                for (int j = 0; j < subDto.MultDetails.Count; j++)
                {
                    SalesPromotionMultDetailDTO subDto2 = subDto.MultDetails[j];
                    // Even positions get no additional price and odd ones a RandomCount(1, 20)
                    // amount, alternating null, priced, null.
                    if (j % 2 == 0)
                        subDto2.AdditionalPrice = null;
                    else
                        subDto2.AdditionalPrice = Convert.ToDecimal(Helper.RandomCount(1, 20));
                }
            }
           
        }
    }
}
