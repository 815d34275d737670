/*
 * Generates sales promotion test records up to a configured count. Generate checks how many
 * promotions of the description's type already exist. It loads member types, enabled stores,
 * inventories, inventory classes and several enums once, then calls the abstract GenerateEntity
 * for each missing index, logging and skipping any record that throws. Implementations can use the
 * shared helpers: GetHeadDto fills header fields and attaches member-type and store rows, and
 * GenerateB adds up to five detail rows chosen by the promotion object code. GenerateSubs adds up
 * to five inventory rows, and GenerateMult adds up to five rows under every existing detail, so
 * GenerateMult must follow GenerateB.
 */
using Ufida.T.BAP.Test.TestAccount;
using System;
using Ufida.T.EAP.Aop;
using Ufida.T.PR.Interface;
using Ufida.T.EAP.Interface;
using Ufida.T.AA.DR.Interface;
using Ufida.T.AA.Interface;
using Ufida.T.EAP.Domains;
using Ufida.T.AA.DR.DTO;
using System.Collections;
using Ufida.T.PR.DTO;
using System.Collections.Generic;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.DTOPersister;
using Ufida.T.BAP.Base;

namespace Ufida.T.UA.PR.TestAccount
{
    /// <summary>
    /// 促销方案生成器
    /// </summary>
    public abstract class SalesPromotionGenerator : AbstractEntityGenerator
    {
        /// <summary>
        /// Service handles filled by the constructor; Generate reads the enum, store, member type,
        /// inventory and inventory class services through them.
        /// </summary>
        public ISalesPromotion iSalesPromotionService;
        public IEnumService iEnumService;
        public IStore iStoreService;
        public IMemberType iMemberTypeService;
        public IPartnerService iPartnerService;
        public ISettleStyleService iSettleStyleService;
        public IInventoryService iInventoryService;
        public IInventoryClassService iInventoryClassService;

        /// <summary>
        /// 构造函数
        /// </summary>
        public SalesPromotionGenerator()
        {
            // Services are resolved once per generator instance, so every record this instance
            // generates uses the same handles.
            iSalesPromotionService = ServiceFactory.getService<ISalesPromotion>();
            iEnumService = ServiceFactory.getService<IEnumService>();
            iStoreService = ServiceFactory.getService<IStore>();
            iMemberTypeService = ServiceFactory.getService<IMemberType>();
            iPartnerService = ServiceFactory.getService<IPartnerService>();
            iInventoryService = ServiceFactory.getService<IInventoryService>();
            iInventoryClassService = ServiceFactory.getService<IInventoryClassService>();
        }

        /// <summary>
        /// 生成单据逻辑
        /// </summary>
        /// <param name="description">生成器的描述</param>
        public override void Generate(EntityGenerateDescription description)
        {
            // The log helper is created before the Selected check, but creating it writes nothing,
            // so an unselected description returns silently.
            Helper.LogHelper logHelper = Helper.GetLogHelper(description);
            if (!description.Selected)
                return;
            // The count filter matches promotions whose promotion type is an enum item named like
            // the description's EntityName. Single quotes are doubled so the name stays inside the
            // SQL string literal, and a null name is replaced by an empty one.
            try
            {
                //根据实体类型把当前实体存储了多少条记录查询出来
                int count = DTOPersister.GetCount(new SalesPromotionDTO(), "[SalesPromotionDTO].promotiontype in (select id from eap_EnumItem where Name = '" + (description.EntityName ?? string.Empty).Replace("'", "''") + "')");
                //判断当前实体已存储记录条数是否已经大于定义的生成记录条数，如果已经大则不需要再生成记录                
                if (count >= description.GenerateCount)
                {
                    // When stored records already reach GenerateCount nothing is generated;
                    // otherwise the loop resumes at the existing count, so with 3 stored and a
                    // target of 5 only indexes 3 and 4 are generated.
                    logHelper.Write("已经存在数据，不需要再生成");
                    return;
                }
                //查询会员类型
                IList listMemberType = ((IEntityFindService<MemberTypeDTO>)iMemberTypeService).FindList(" id,code,name ", "1=1");
                //查询出没有停用的门店
                IList listStore = ((IEntityFindService<StoreDTO>)iStoreService).FindList(" id,code,name ", " Disabled=0 ");
                //取得促销类型枚举
                EnumObj enumPromotionType = iEnumService.getEnumByName("DR_PromotionType");
                //促销对象枚举
                EnumObj enumPromotionObject = iEnumService.getEnumByName("DR_PromotionObject");
                //满足条件枚举
                EnumObj enumPMeetCondition = iEnumService.getEnumByName("DR_MeetCondition");
                //折扣方式枚举
                EnumObj enumDiscountWay = iEnumService.getEnumByName("DR_DiscountWay");
                //返现方式枚举
                EnumObj enumCashBackWay = iEnumService.getEnumByName("DR_CashBackWay");
                //查询商品
                IList listInventory = ((IEntityFindService<InventoryDTO>)iInventoryService).FindList(" id,code,name,idUnitBySale ", " Disabled=0 ");
                //查询商品分类
                IList listInventoryClass = ((IEntityFindService<InventoryClassDTO>)iInventoryClassService).FindList(" id,code,name ", " Disabled=0 ");
                //查询品牌
                EnumObj enumCorpBrand = iEnumService.getEnumByName("CorpBrand");
                //根据定义要生成的记录数循环生成
                for (int i = count; i < description.GenerateCount; i++)
                {
                    try
                    {
                         // All lookups were fetched once before the loop, and every GenerateEntity
                         // call shares the same lists and enums. Member types are unfiltered,
                         // while stores, inventories and classes are limited to Disabled=0.
                         GenerateEntity(description, i, enumPromotionType, listMemberType, listStore, enumPromotionObject, enumPMeetCondition, enumDiscountWay, enumCashBackWay, listInventory, listInventoryClass, enumCorpBrand);
                        // WriteLog runs only when GenerateEntity returns without throwing.
                        WriteLog(description, i);
                    }
                    catch (Exception e)
                    {
                        // A failing record is logged and the loop moves on, so one bad index does
                        // not stop the remaining ones.
                        Helper.HandleException(description, e);
                        //写错误日志
                    }
                }
            }
            catch (Exception e)
            {
                // A failure in the count query or in any lookup ends the whole run after logging,
                // before any record is attempted.
                Helper.HandleException(description, e);

                //写错误日志
            }
        }
        /// <summary>
        /// 设置促销方案表头属性
        /// </summary>
        /// <param name="dto">DTO</param>
        /// <param name="listMemberType">会员类型</param>
        /// <param name="listStore">门店</param>
        /// <param name="description">生成器的描述</param>
        /// <param name="index">序号</param>
        public void GetHeadDto(ref SalesPromotionDTO dto, IList listMemberType, IList listStore, EntityGenerateDescription description, int index)
        {
            // Header dates all derive from one voucher date: with voucher date D the promotion
            // runs from D to D plus 10 days, 08:00:00 to 22:30:00 on every weekday, and is created
            // and updated at D.
            dto.Status = DTOStatus.Updated;
            dto.VoucherDate = Helper.SetVoucherDate(description, 60);
            dto.BeginDate = dto.VoucherDate;
            dto.EndDate = dto.VoucherDate.AddDays(10);
            dto.BeginTime = "08:00:00";
            dto.EndTime = "22:30:00";
            dto.IsMonday = true;
            dto.IsTuesday = true;
            dto.IsWednesday = true;
            dto.IsThursday = true;
            dto.IsFriday = true;
            dto.IsSaturday = true;
            dto.IsSunday = true;
            dto.UseQuantity = 0;
            dto.CreatedTime = dto.VoucherDate;
            dto.Updated = dto.VoucherDate;

            // The member-type and store rows copy dto.ID, so the caller must set the header ID
            // before calling this method.
            GenerateMemberType(ref dto, listMemberType);
            GenerateStore(ref dto, listStore);
        }

        /// <summary>
        /// 生成会员类型
        /// </summary>
        /// <param name="listMemberType"></param>
        /// <param name="dto"></param>
        private void GenerateMemberType(ref SalesPromotionDTO dto, IList listMemberType)
        {
            // Every member type becomes a link row and their names are joined with a trailing
            // semicolon, so "A" and "B" give "A;B;"; an empty list leaves an empty string and no
            // rows.
            string memberType = string.Empty;
            for (int i = 0; i < listMemberType.Count; i++)
            {
                SalesPromotionMemberTypeDTO smtdto = new SalesPromotionMemberTypeDTO();
                // Every list element must be a MemberTypeDTO, since a failed 'as' cast gives null
                // and the following ID read throws.
                MemberTypeDTO mtdto = listMemberType[i] as MemberTypeDTO;
                smtdto.Status = DTOStatus.Updated;
                smtdto.IdsalesPromotionDTO = dto.ID;
                smtdto.IdmemberType = mtdto.ID;
                dto.MemberTypes.Add(smtdto);
                memberType += mtdto.Name + ";";
            }
            dto.MemberType = memberType;
        }

        /// <summary>
        /// 生成适用门店
        /// </summary>
        /// <param name="listStore"></param>
        /// <param name="dto"></param>
        private void GenerateStore(ref SalesPromotionDTO dto, IList listStore)
        {
            // Every store in the list, already limited to Disabled=0 by Generate, gets one link
            // row pointing back to the header.
            for (int i = 0; i < listStore.Count; i++)
            {
                SalesPromotionStoreDTO sdto = new SalesPromotionStoreDTO();
                StoreDTO storeDTO = listStore[i] as StoreDTO;
                sdto.Status = DTOStatus.Updated;
                sdto.IdsalesPromotionDTO = dto.ID;
                sdto.Idstore = storeDTO.ID;
                dto.Stores.Add(sdto);
            }
        }

        /// <summary>
        /// 设置单据明细
        /// </summary>
        /// <param name="dto">DTO</param>
        public virtual void GenerateB(ref SalesPromotionDTO dto, IList listInventory, IList listInventoryClass, EnumObj enumCorpBrand)
        {
            // Code "01" selects inventory classes, "02" selects brand items and any other code
            // selects inventories; each branch adds up to five consecutive entries.
            if (dto.PromotionObject.Code == "01")
            {
                // With 6 or more entries the start is random in 0..Count-7, because RandomCount
                // excludes its upper bound; with 10 classes the start is 0..3 and rows use indexes
                // start..start+4. With exactly 6 entries, RandomCount(0,0) gives 0.
                int sourceIndex = listInventoryClass.Count < 6 ? 0 : Helper.RandomCount(0, listInventoryClass.Count - 6);

                for (int i = 0; i < 5; i++)
                {
                    SalesPromotionDetailDTO dto1 = new SalesPromotionDetailDTO();
                    // Stopping when i reaches Count caps the rows at the list size: 3 classes give
                    // rows 0, 1 and 2, and an empty list gives none.
                    if (i == listInventoryClass.Count) break;
                    InventoryClassDTO invCl = listInventoryClass[sourceIndex] as InventoryClassDTO;
                    dto1.Status = DTOStatus.Updated;
                    dto1.IdsalesPromotionDTO = dto.ID;
                    dto1.IdinventoryClass = invCl.ID;
                    dto.Details.Add(dto1);
                    sourceIndex++;
                }
            }
            else if (dto.PromotionObject.Code == "02")
            {
                int sourceIndex = enumCorpBrand.Items.Count < 6 ? 0 : Helper.RandomCount(0, enumCorpBrand.Items.Count - 6);

                for (int i = 0; i < 5; i++)
                {
                    SalesPromotionDetailDTO dto1 = new SalesPromotionDetailDTO();
                    if (i == enumCorpBrand.Items.Count) break;
                    // The brand is read through the enum's own indexer at sourceIndex, while the
                    // bounds above use its Items count.
                    EnumItem eniItem = enumCorpBrand[sourceIndex];
                    dto1.Status = DTOStatus.Updated;
                    dto1.IdsalesPromotionDTO = dto.ID;
                    dto1.CorpBrand = eniItem;
                    dto.Details.Add(dto1);
                    sourceIndex++;
                }
            }
            else
            {
                int sourceIndex = listInventory.Count < 6 ? 0 : Helper.RandomCount(0, listInventory.Count - 6);

                for (int i = 0; i < 5; i++)
                {
                    SalesPromotionDetailDTO dto1 = new SalesPromotionDetailDTO();
                    if (i == listInventory.Count) break;
                    InventoryDTO inventory = listInventory[sourceIndex] as InventoryDTO;
                    dto1.Status = DTOStatus.Updated;
                    dto1.IdsalesPromotionDTO = dto.ID;
                    dto1.Idinventory = inventory.ID;
                    // The sale unit relies on Generate including idUnitBySale in the inventory
                    // columns it fetches.
                    dto1.Idunit = inventory.IdUnitBySale;
                    dto.Details.Add(dto1);
                    sourceIndex++;
                }
            }
        }
        /// <summary>
        /// 设置单据子件
        /// </summary>
        /// <param name="dto">DTO</param>
        public virtual void GenerateSubs(ref SalesPromotionDTO dto, IList listInventory, IList   listInventoryClass, EnumObj enumCorpBrand)
        {
            // Sub-rows are always inventories, whatever the promotion object code, and use the
            // same start window and five-row cap as GenerateB.
            int sourceIndex = listInventory.Count < 6 ? 0 : Helper.RandomCount(0, listInventory.Count - 6);

            for (int i = 0; i < 5; i++)
            {
                SalesPromotionSubsDetailDTO dto1 = new SalesPromotionSubsDetailDTO();
                if (i == listInventory.Count) break;
                InventoryDTO inventory = listInventory[sourceIndex] as InventoryDTO;
                dto1.Status = DTOStatus.Updated;
                dto1.IdsalesPromotionDTO = dto.ID;
                dto1.Idinventory = inventory.ID;
                dto1.Idunit = inventory.IdUnitBySale;
                dto.SubsDetails.Add(dto1);
                sourceIndex++;
            }
        }

        /// <summary>
        /// Adds up to five rows under each existing detail, so it must run after GenerateB has
        /// filled Details; with no details it adds nothing.
        /// </summary>
        public virtual void GenerateMult(ref SalesPromotionDTO dto, IList listInventory, IList listInventoryClass, EnumObj enumCorpBrand)
        {
            for (int i = 0; i < dto.Details.Count; i++)
            {
                if (dto.PromotionObject.Code == "01")
                {
                    // Each detail draws its own random start, so different details can receive
                    // different class ranges.
                    int sourceIndex = listInventoryClass.Count < 6 ? 0 : Helper.RandomCount(0, listInventoryClass.Count - 6);

                    SalesPromotionDetailDTO dto2 = dto.Details[i];
                    for (int j = 0; j < 5; j++)
                    {
                        SalesPromotionMultDetailDTO dto1 = new SalesPromotionMultDetailDTO();
                        if (j == listInventoryClass.Count) break;
                        InventoryClassDTO invCl = listInventoryClass[sourceIndex] as InventoryClassDTO;
                        dto1.Status = DTOStatus.Updated;
                        dto1.IdsalesPromotionDTO = dto.ID;
                        dto1.IdinventoryClass = invCl.ID;
                        dto2.MultDetails.Add(dto1);
                        sourceIndex++;
                    }
                }
                else if (dto.PromotionObject.Code == "02")
                {
                    // As in the class branch, every detail draws a fresh start, bounded by the
                    // brand enum's item count.
                    int sourceIndex = enumCorpBrand.Items.Count < 6 ? 0 : Helper.RandomCount(0, enumCorpBrand.Items.Count - 6);
                    SalesPromotionDetailDTO dto2 = dto.Details[i];
                    for (int j = 0; j < 5; j++)
                    {
                        SalesPromotionMultDetailDTO dto1 = new SalesPromotionMultDetailDTO();
                        if (j == enumCorpBrand.Items.Count) break;

                        EnumItem eniItem = enumCorpBrand[sourceIndex];
                        dto1.Status = DTOStatus.Updated;
                        dto1.IdsalesPromotionDTO = dto.ID;
                        dto1.CorpBrand = eniItem;
                        dto2.MultDetails.Add(dto1);
                        sourceIndex++;
                    }
                }
                else
                {
                    // In the item branch the detail index i is added to the random start, so with
                    // 6 or more items later details begin further along, wrapping so the five rows
                    // stay inside the list. The class and brand branches leave i out.
                    int sourceIndex = listInventory.Count < 6 ? 0 : (Helper.RandomCount(0, listInventory.Count - 6) + i) % (listInventory.Count - 4);
                    SalesPromotionDetailDTO dto2 = dto.Details[i];
                    // Worked example for 10 items: the random part is 0..3, and for detail i=5
                    // with a draw of 3 the start is (3+5)%6=2, giving rows 2..6. The modulus keeps
                    // the start at most Count-5, so the fifth row is at most index Count-1.
                    for (int j = 0; j < 5; j++)
                    {
                        SalesPromotionMultDetailDTO dto1 = new SalesPromotionMultDetailDTO();
                        if (j == listInventory.Count) break;
                        InventoryDTO inventory = listInventory[sourceIndex] as InventoryDTO;
                        dto1.Status = DTOStatus.Updated;
                        dto1.IdsalesPromotionDTO = dto.ID;
                        // Item rows also record their parent detail's ID alongside the promotion
                        // ID.
                        dto1.IdsalesPromotionDetailDTO = dto2.ID;
                        dto1.Idinventory = inventory.ID;
                        dto1.Idunit = inventory.IdUnitBySale;
                        dto2.MultDetails.Add(dto1);
                        sourceIndex++;
                    }
                }
            }
        }
        /// <summary>
        /// Returns a plain DTO; the shown helpers work instead on SalesPromotionDTO objects passed
        /// by reference.
        /// </summary>
        public override DTO InstanceHeader()
        {
            return new DTO();
        }

        public override DTO InstanceDetail()
        {
            return new DTO();
        }

        /// <summary>
        /// Called by Generate once per missing record with that record's index and the shared
        /// lookups; implementations build that single promotion record.
        /// </summary>
        public abstract void GenerateEntity(EntityGenerateDescription description, int index, EnumObj enumPromotionType, IList listMemberType, IList listStore, EnumObj enumPromotionObject, EnumObj enumPMeetCondition, EnumObj enumDiscountWay, EnumObj enumCashBackWay, IList listInventory, IList listInventoryClass, EnumObj enumCorpBrand);
    }
}
