/*
 * Creates non-system member types up to the requested count, varying the password, points and
 * discount settings by index. Generate reads the account option for inventory classes once and
 * picks the promotion enum item. It loads the birthday-multiplier item, the brand enum, enabled
 * inventory classes and saleable or labor-cost inventories, then passes them to GenerateEntity for
 * each missing index. GenerateEntity chooses which of SetIntegral and SetDiscount to apply; these
 * add detail rows keyed by inventory class or by brand, depending on that option, plus one row for
 * a specific inventory. Failures are logged per index, or for the whole run if setup fails.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.AccountInfo;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.DTO;
using Ufida.T.BAP.Test.TestAccount;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.MDD;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.AA.DR.Interface;
using Ufida.T.BAP.Base;
using Ufida.T.AA.Interface;
using Ufida.T.AA.DR.DTO;

namespace Ufida.T.UA.AA.DR.TestAccount
{
    public class MemberTypeGenerator : AbstractEntityGenerator
    {
        private IEnumService iEnumService;
        private IMemberType iMemberTypeService;

        private IInventoryClassService iInventoryClassService;
        private IInventoryService iInventoryService;


        public MemberTypeGenerator()
        {
            iEnumService = ServiceFactory.getService<IEnumService>();
            iMemberTypeService = ServiceFactory.getService<IMemberType>();
            iInventoryClassService = ServiceFactory.getService<IInventoryClassService>();
            iInventoryService = ServiceFactory.getService<IInventoryService>();
        }

        #region IEntityGenerator 成员

        public override void Generate(EntityGenerateDescription description)
        {
            Helper.LogHelper logHelper = Helper.GetLogHelper(description);
            try
            {
                // Only non-system types are counted, matching the IsSystem = 0 set on every
                // created type, so system-provided types do not count toward the target.
                int currentCount = DTOPersister.GetCount(new MemberTypeDTO(), "1=1 and IsSystem = 0 ");
                if (currentCount >= description.GenerateCount)
                {
                    logHelper.Write("已经存在数据，不需要再生成");
                    return;
                }

                EnumObj itemsPromotionMemberType = iEnumService.getEnumByName("PromotionMemberType");
                EnumItem itemPromotionMemberType = new EnumItem();
                // When inventory classes are enabled, the first item of the PromotionMemberType
                // enum is used, otherwise the second. The same item becomes both IntegralType and
                // DiscountType.
                bool isInventoryClass = getInventoryClassVisibility();
                if (isInventoryClass)
                {
                    itemPromotionMemberType = itemsPromotionMemberType.Items[0];
                }
                else
                {
                    itemPromotionMemberType = itemsPromotionMemberType.Items[1];
                }

                // Fetched by a fixed item ID and later assigned as MemberBirthdayType on types
                // that earn points.
                EnumItem itemMemberBirthdayType = iEnumService.getEnumItem("CD9F4759-437E-4ED9-ACE3-8EF0E13BC824");//积分加倍， 生日枚举类型
                EnumObj itemsBrand = iEnumService.getEnumByName("CorpBrand");
                // These lists are loaded once per run and shared by every index. An empty list
                // makes the modulo in SetIntegral or SetDiscount throw, which is logged only for
                // the indexes that use it.
                IList listInventoryClass = iInventoryClassService.FindList(" Disabled=0 ");
                IList listInventory = iInventoryService.FindList(" Disabled=0  and (InventoryDTO.IsSale=1 or InventoryDTO.IsLaborCost=1) ");
                // Resumes from the existing count; with 2 existing and GenerateCount 6, indexes 2
                // to 5 are created.
                for (int i = currentCount; i < description.GenerateCount; i++)
                {
                    try
                    {
                        GenerateEntity(description, i, itemPromotionMemberType, itemMemberBirthdayType, itemsBrand, isInventoryClass, listInventoryClass, listInventory);
                        WriteLog(description, i);
                    }
                    catch (Exception e)
                    {
                        Helper.HandleException(description, e);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.HandleException(description, ex);
            }
        }

        private void GenerateEntity(EntityGenerateDescription description, int index, EnumItem itemPromotionMemberType, EnumItem MemberBirthdayType, EnumObj ItemsBrand, bool isExistsInventoryClass, IList listInventoryClass, IList listInventory)
        {
            MemberTypeDTO dto = new MemberTypeDTO();
            dto.Status = DTOStatus.New;
            Helper.SetDTOPro(dto, index ,"会员类型");
            dto.IsSystem = 0;

            // Even indexes get a validity period of 100 and a required initial password, which
            // MemberGenerator copies to members of such types. Combined with index % 4 below,
            // index 6 gives remainder 2, a discount-only type with a password, and index 7 gives
            // 3, a type with both points and discount and no password.
            if (index % 2 == 0)
            {
                dto.ValidityPeriod = 100;
                dto.IsNeedPwd = true;
                dto.InitPassword = "123456";
            }

            //积分推广类型
            if (index % 4 == 0)     //不积分，不折扣
            {
                dto.IsIntegral = false;
                dto.IsDiscount = false;
            }
            else if (index % 4 == 1)    //积分
            {
                dto.IsIntegral = true;
                dto.IsDiscount = false;
                SetIntegral(ref dto, index, itemPromotionMemberType, MemberBirthdayType, ItemsBrand, isExistsInventoryClass, listInventoryClass, listInventory);
            }
            else if (index % 4 == 2)    //折扣
            {
                dto.IsIntegral = false;
                dto.IsDiscount = true;
                SetDiscount(ref dto, index, itemPromotionMemberType, ItemsBrand, isExistsInventoryClass, listInventoryClass, listInventory);
            }
            else     //积分、折扣
            {
                dto.IsIntegral = true;
                dto.IsDiscount = true;
                // Discount settings are applied before points; the two write separate fields and
                // detail lists.
                SetDiscount(ref dto, index, itemPromotionMemberType, ItemsBrand, isExistsInventoryClass, listInventoryClass, listInventory);
                SetIntegral(ref dto, index, itemPromotionMemberType, MemberBirthdayType, ItemsBrand, isExistsInventoryClass, listInventoryClass, listInventory);
            }

            iMemberTypeService.Create(dto);
        }

        /// <summary>
        /// For an even index this only sets an initial points value for specified prices. An odd
        /// index configures full point earning with amount and point pairs, a weekday multiplier, a
        /// birthday multiplier and detail rows.
        /// </summary>
        private void SetIntegral(ref MemberTypeDTO dto, int index, EnumItem itemPromotionMemberType, EnumItem MemberBirthdayType, EnumObj ItemsBrand, bool IsExistsInventoryClass, IList listInventoryClass, IList listInventory)
        {
            dto.IntegralType = itemPromotionMemberType;

            if (index % 2 == 0)	//指定商品价格积分
            {
                dto.InitIntegral = 100;
                dto.OnlyInitPriceIntegral = true;
            }
            else	//完全积分
            {
                dto.OnlyInitPriceIntegral = false;

                dto.GeneralAmount = 1;
                dto.GeneraIIntegral = 1;	//积分
                dto.NewproAmount = 2;
                dto.NewproIntegral = 1;	//积分
                dto.IsMonday = false;
                dto.IsTuesday = false;
                dto.IsWednesday = false;
                dto.IsThursday = false;
                // Friday, Saturday and Sunday are the only days flagged, matching the "5/6/7"
                // description kept alongside them.
                dto.IsFriday = true;
                dto.IsSaturday = true;
                dto.IsSunday = true;
                dto.WeekDayDesc = "5/6/7";
                dto.WeekDayInteMulti = 2;
                dto.MemberBirthdayType = MemberBirthdayType;	//积分加倍
                dto.MemberBirthdayInteMulti = 3;

                // The first detail row targets either the inventory class or the brand at position
                // index modulo list size, depending on whether inventory classes are enabled;
                // index 5 with 4 brands picks brand 1.
                if (IsExistsInventoryClass)    //按存货分类
                {
                    IntegralDTO inteDTO = new IntegralDTO();
                    inteDTO.Status = DTOStatus.New;
                    Ufida.T.AA.DTO.InventoryClassDTO IIC = listInventoryClass[index % listInventoryClass.Count] as Ufida.T.AA.DTO.InventoryClassDTO;
                    inteDTO.InventoryClass = IIC;
                    inteDTO.IdinventoryClass = IIC.ID;
                    inteDTO.Amount = 10;
                    inteDTO.Integral = 3;
                    dto.IntegralDetails.Add(inteDTO);
                }
                else    //按品牌
                {
                    IntegralDTO inteDTO = new IntegralDTO();
                    inteDTO.Status = DTOStatus.New;
                    //参照 corpBrand
                    inteDTO.Brand = ItemsBrand[index % ItemsBrand.Items.Count];   //枚举
                    inteDTO.Amount = 10;
                    inteDTO.Integral = 3;
                    dto.IntegralDetails.Add(inteDTO);
                }

                // In this branch a second row is added for one inventory item chosen the same way,
                // so such a type has two point detail rows.
                IntegralDTO inteDTO2 = new IntegralDTO();
                inteDTO2.Status = DTOStatus.New;
                Ufida.T.AA.DTO.InventoryDTO IIV = listInventory[index % listInventory.Count] as Ufida.T.AA.DTO.InventoryDTO;
                inteDTO2.Inventory = IIV;
                inteDTO2.Idinventory = IIV.ID;
                inteDTO2.Amount = 5;
                inteDTO2.Integral = 1;
                dto.IntegralDetails.Add(inteDTO2);

                // One multiplier period runs from the moment of generation to one month later,
                // with multiplier 2.
                IntegralDoubleDTO doubleDTO1 = new IntegralDoubleDTO();
                doubleDTO1.Status = DTOStatus.New;
                doubleDTO1.StartTime = DateTime.Now;
                doubleDTO1.EndTime = DateTime.Now.AddMonths(1);
                doubleDTO1.IntegralMulti = 2;
                dto.IntegralDoubleDetails.Add(doubleDTO1);
            }
        }

        /// <summary>
        /// Sets fixed general and new-product rates, plus two detail rows that mirror the points
        /// rows: one by inventory class or brand at 0.9, and one for a specific inventory at 0.85.
        /// </summary>
        private void SetDiscount(ref MemberTypeDTO dto, int index, EnumItem itemPromotionMemberType, EnumObj ItemsBrand, bool IsExistsInventoryClass, IList listInventoryClass, IList listInventory)
        {
            dto.GeneralDiscountRate = 0.95m;
            dto.NewproDiscountRate = 0.98m;
            dto.DiscountType = itemPromotionMemberType;

            if (IsExistsInventoryClass)    //按存货分类
            {
                MemberTypeDiscountDTO discDTO = new MemberTypeDiscountDTO();
                discDTO.Status = DTOStatus.New;
                Ufida.T.AA.DTO.InventoryClassDTO IIC = listInventoryClass[index % listInventoryClass.Count] as Ufida.T.AA.DTO.InventoryClassDTO;
                discDTO.InventoryClass = IIC;
                discDTO.IdinventoryClass = IIC.ID;
                discDTO.DiscountRate = 0.9m;
                dto.DiscountDetails.Add(discDTO);
            }
            else    //按品牌
            {
                MemberTypeDiscountDTO discDTO = new MemberTypeDiscountDTO();
                discDTO.Status = DTOStatus.New;
                //参照 corpBrand
                discDTO.Brand = ItemsBrand[index % ItemsBrand.Items.Count];   //枚举
                discDTO.DiscountRate = 0.9m;
                dto.DiscountDetails.Add(discDTO);
            }

            MemberTypeDiscountDTO discDTO2 = new MemberTypeDiscountDTO();
            discDTO2.Status = DTOStatus.New;
            Ufida.T.AA.DTO.InventoryDTO IIV = listInventory[index % listInventory.Count] as Ufida.T.AA.DTO.InventoryDTO;
            discDTO2.Inventory = IIV;
            discDTO2.Idinventory = IIV.ID;
            // The unit is taken from the inventory's retail unit name, so an inventory without one
            // throws here, and that index is logged and skipped.
            discDTO2.InventoryUnit = IIV.UnitByRetail.Name;
            discDTO2.DiscountRate = 0.85m;
            dto.DiscountDetails.Add(discDTO2);
        }

        /// <summary>
        /// 获取“存货分类是否启用”
        /// </summary>
        /// <returns></returns>
        private static bool getInventoryClassVisibility()
        {
            // True only when the AA option IsInventoryClass has the value exactly "1"; any other
            // value gives false. A failure here aborts the whole run, because it is called inside
            // Generate's outer try.
            AccInformationDTO info = GetProperty("AA", "IsInventoryClass");
            IEnumService iEnumService = ServiceFactory.getService<IEnumService>();
            if (info.Value == "1")
            {
                return true;
            }
            return false;

        }

        /// <summary>
        /// 取得帐套配置信息
        /// </summary>
        /// <param name="sysId">业务系统：财务账为GL；销售价格审核模块为BD；进销存为AA</param>
        /// <param name="property">参数标识</param>
        /// <returns></returns>
        private static AccInformationDTO GetProperty(string sysId, string property)
        {
            // Returns the account option record for a business system and property as the service
            // gives it.
            IAccountOptionService service = ServiceFactory.getService<IAccountOptionService>();
            AccInformationDTO dto = null;
            dto = service.GetAccountInfo(sysId, property);
            return dto;
        }
        #endregion

        /// <summary>
        /// Returns a plain DTO rather than a MemberTypeDTO.
        /// </summary>
        public override DTO InstanceHeader()
        {
            return new DTO();
        }

        public override DTO InstanceDetail()
        {
            return new DTO();
        }
    }
}
