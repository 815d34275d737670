/*
 * Holds the business objects and reference synchronizers for the points vouchers: gift settings,
 * gift vouchers with detail lines, storage vouchers with detail lines, a cash-counting setting and
 * points adjustments. The navigation finders (FindById, FindFirst, FindLast, FindNext,
 * FindPrevious) call the base template first. When it returns a record, they add data to it,
 * either through SyncReferenceHelper, through member info, or both. Each synchronizer fills header
 * references through the base AbstractSyncReference overload, which takes a sample target DTO, the
 * foreign-key field, the property name and a select list. The detail lines of every header are
 * then gathered into a list and passed to the list overload. The gift-setting synchronizer also
 * loads warehouses and price lists for inventories itself, and IntegralAdjust reads member
 * balances with a hand-built SQL query.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Domains;
using Ufida.T.ME.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.AA.DR.Interface;
using Ufida.T.SM.Interface;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.BAP.BusinessApplication.Voucher;
using Ufida.T.EAP.DataStruct.Context;
using System.Data;
using Ufida.T.EAP.Dal;
using System.Data.SqlClient;
using Ufida.T.EAP.DataStruct;
using Ufida.T.SCM.Base;

namespace Ufida.T.ME.BE
{
    using DTO = Ufida.T.EAP.Domains.DTO;

    /// <summary>
    /// 公式积分设置的引用同步
    /// </summary>
    public class IntegralForGiftSettingSysncReference : Ufida.T.BAP.BusinessApplication.Util.SyncReference.AbstractSyncReference
    {
        /// <summary>
        /// 同步引用属性的方法，用于List查询
        /// </summary>
        /// <param name="dtoList"></param>
        public override void SyncReferenceProperty(IList<DTO> dtoList)
        {
            // Select list for the first pass, which fills each setting's Inventory property. Later
            // steps read the Idwarehouse and Id values that this pass loads.
            string invidlist = "InventoryDTO.Id,InventoryDTO.Code,InventoryDTO.Name,InventoryDTO.Specification,InventoryDTO.idunit,InventoryDTO.Unit.ID,InventoryDTO.Unit.Code,InventoryDTO.Unit.Name,InventoryDTO.idwarehouse,invSCost";
            // This must run before the loop below, because that loop reads the Inventory objects
            // this call attaches to each setting.
            base.SyncReferenceProperty(dtoList, new InventoryDTO(), "idinventory", "Inventory", invidlist);

            // Two parallel lists built in one pass: the raw inventory ids feed the price query,
            // and the attached inventory objects receive the warehouse and price results.
            IList<DTO> invlist = new List<DTO>();
            List<object> invIdList = new List<object>();
            //查询商品名称
            foreach (IntegralForGiftSettingDTO integralForGiftSettingDTO in dtoList)
            {
                invIdList.Add(integralForGiftSettingDTO.Idinventory);
                invlist.Add(integralForGiftSettingDTO.Inventory);
            }

            // Turns the collected ids into SQL fragments. Each fragment becomes the contents of
            // one "in (...)" clause in the price query loop below.
            IList<string> invIds = GetIdSqlList(invIdList, 400);

            #region 引用同步商品预置仓库

            object warehouseId = null;
            // The data-permission filter for warehouses is computed once, outside the loop, and
            // reused for every inventory.
            string warehouseOqlWhere = ((Ufida.T.BAP.Base.Context.PrivilegeManagerBase)new Ufida.T.BAP.Base.Context.DefaultPrivilegeManager("ME20")).GetDataAuthSql("WarehouseDTO");

            foreach (DTO inventoryDTO in invlist)
            {
                // Idwarehouse is read as a loosely typed field. A null value or an empty string
                // skips the lookup, so that inventory's Warehouse stays unset.
                warehouseId = inventoryDTO.GetFieldValue("Idwarehouse");
                if (warehouseId != null)
                {
                    string warehouseDTOid = warehouseId.ToString();
                    if (!string.IsNullOrEmpty(warehouseDTOid))
                    {
                        string warehouseOql = "WarehouseDTO.ID,WarehouseDTO.Code,WarehouseDTO.Name";

                        //根据仓库id查询数据
                        OqlCommand oqlCommand = new OqlCommand();
                        oqlCommand.SelectOql = warehouseOql;
                        // When the permission filter is the literal "1=1", no restriction clause
                        // is added. Otherwise the id must also fall inside that filter. For
                        // warehouse id 5 with no restriction, the where text is
                        // WarehouseDTO.id='5'.
                        oqlCommand.WhereOql = ((warehouseOqlWhere == "1=1") ? string.Empty : " WarehouseDTO.id in (" + warehouseOqlWhere + ") and ") + "WarehouseDTO.id='" + warehouseDTOid + "'";
                        oqlCommand.WithDetailData = false;
                        // This runs one query per inventory that has a warehouse, not one batched
                        // query for all of them.
                        IList warehouseList = new NewDTOPersister().Search(new WarehouseDTO(), oqlCommand);
                        // Only the first match is attached. If the permission filter excludes the
                        // warehouse, the list is empty and Warehouse is left untouched.
                        if (warehouseList.Count > 0)
                            inventoryDTO.SetFieldValue("Warehouse", warehouseList[0]);
                    }
                }
            }
            #endregion

            // Maps the inventory id, as a string, to every price row for that inventory. One
            // inventory can have several rows, for example one per unit.
            Dictionary<string, IList<InventoryPriceDTO>> priceDict = new Dictionary<string, IList<InventoryPriceDTO>>();
            string priceOqlWhere = "InventoryPriceDTO.Idinventory in ({0})";
            string priceOql = "InventoryPriceDTO.Id,InventoryPriceDTO.RetailPriceNew,InventoryPriceDTO.LatestPPrice,InventoryPriceDTO.MemberPrice,InventoryPriceDTO.idUnit,InventoryPriceDTO.Idinventory";

            OqlCommand priceOqlCmd = new OqlCommand();
            priceOqlCmd.SelectOql = priceOql;
            priceOqlCmd.WithDetailData = false;
            // Detail data and associations are switched off, so only the scalar columns in the
            // select list come back.
            priceOqlCmd.IncludeAssociation = false;
            ArrayList priceList = new ArrayList();
            foreach (string invIdSql in invIds)
            {
                // The same command object is reused and only its WhereOql changes per fragment.
                // Results from all fragments are appended into one list.
                priceOqlCmd.WhereOql = string.Format(priceOqlWhere, invIdSql);
                priceList.AddRange(new NewDTOPersister().Search(new InventoryPriceDTO(), priceOqlCmd));
            }
            foreach (InventoryPriceDTO invPriceDTO in priceList)
            {
                // The key is the string form of Idinventory. It must match the string form of
                // InventoryDTO.ID used below, or the prices are never attached.
                string key = invPriceDTO.Idinventory.ToString();
                // Groups rows by inventory. For example, three price rows for inventory 7 and one
                // for inventory 9 give key "7" with three entries and key "9" with one.
                if (priceDict.ContainsKey(key))
                {
                    priceDict[key].Add(invPriceDTO);
                }
                else
                {
                    IList<InventoryPriceDTO> priceDTOs = new List<InventoryPriceDTO>();
                    priceDTOs.Add(invPriceDTO);
                    priceDict.Add(key, priceDTOs);
                }
            }

            // This cast assumes every attached Inventory is an InventoryDTO. Inventories with no
            // price rows keep whatever InventoryPriceDTOs they already held.
            foreach (InventoryDTO invDTO in invlist)
            {
                string key = invDTO.ID.ToString();
                if (priceDict.ContainsKey(key))
                {
                    invDTO.InventoryPriceDTOs = priceDict[key];
                }

            }
        }
    }

    /// <summary>
    /// 积分设置单 的业务对象组件，实现服务接口
    /// </summary>
    public class IntegralForGift : BusinessVoucherTemplate<IntegralForGiftDTO>
    {
        /// <summary> 单据类型编码
        /// 
        /// </summary>
        public override string VoucherTypeCode
        {
            get { return "ME25"; }
        }

        /// <summary> 所属模块
        /// 
        /// </summary>
        public override string Module
        {
            get { return "ME"; }
        }


        /// <summary> 按ID查找
        /// 
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public override IntegralForGiftDTO FindById(object id)
        {
            // FindById adds member info but does not call SyncReferenceHelper, unlike the four
            // navigation finders below.
            IntegralForGiftDTO dto = base.FindById(id);
            if (dto != null)
            {
                SetMemberInfo(dto);
            }
            return dto;
        }

        /// <summary>
        /// 查询第一个
        /// </summary>
        /// <returns></returns>
        public override IntegralForGiftDTO FindFirst(out int totalCount, IntegralForGiftDTO dto, string whereOql, int standandLevel)
        {
            // The out parameter totalCount is set by the base call. References are synced and
            // member info is added only when a record was found.
            IntegralForGiftDTO integralForGiftDTO = base.FindFirst(out totalCount, dto, whereOql, standandLevel);
            if (integralForGiftDTO != null)
            {
                // 同步引用属性
                SyncReferenceHelper.SyncReferenceProperty(integralForGiftDTO, null);
                SetMemberInfo(integralForGiftDTO);
            }

            return integralForGiftDTO;
        }

        /// <summary>
        /// 查询最后一个
        /// </summary>
        /// <returns></returns>
        public override IntegralForGiftDTO FindLast(out int totalCount, IntegralForGiftDTO dto, string whereOql, int standandLevel)
        {
            // Same post-processing as FindFirst, applied to the last record in the filtered set.
            IntegralForGiftDTO integralForGiftDTO = base.FindLast(out totalCount, dto, whereOql, standandLevel);
            if (integralForGiftDTO != null)
            {
                // 同步引用属性
                SyncReferenceHelper.SyncReferenceProperty(integralForGiftDTO, null);
                SetMemberInfo(integralForGiftDTO);
            }

            return integralForGiftDTO;

        }

        /// <summary>
        /// 查询下一个
        /// </summary>
        /// <returns></returns>
        public override IntegralForGiftDTO FindNext(out int totalCount, IntegralForGiftDTO dto, out int currentIndex, string whereOql, int standandLevel)
        {
            // The base call sets currentIndex and totalCount. A null result, such as when no next
            // record exists, is returned unchanged.
            IntegralForGiftDTO integralForGiftDTO = base.FindNext(out totalCount, dto, out currentIndex, whereOql, standandLevel);
            if (integralForGiftDTO != null)
            {
                // 同步引用属性
                SyncReferenceHelper.SyncReferenceProperty(integralForGiftDTO, null);
                SetMemberInfo(integralForGiftDTO);
            }

            return integralForGiftDTO;
        }

        /// <summary> 查询上一个
        /// 
        /// </summary>
        /// <returns></returns>
        public override IntegralForGiftDTO FindPrevious(out int totalCount, IntegralForGiftDTO dto, out int currentIndex, string whereOql, int standandLevel)
        {
            // Mirror of FindNext for the previous record, with the same null handling.
            IntegralForGiftDTO integralForGiftDTO = base.FindPrevious(out totalCount, dto, out currentIndex, whereOql, standandLevel);
            if (integralForGiftDTO != null)
            {
                // 同步引用属性
                SyncReferenceHelper.SyncReferenceProperty(integralForGiftDTO, null);
                SetMemberInfo(integralForGiftDTO);
            }

            return integralForGiftDTO;
        }

        /// <summary>
        /// 会员信息，包含：当前积分，本次结余
        /// </summary>
        /// <param name="dto"></param>
        private void SetMemberInfo(IntegralForGiftDTO dto)
        {
            // The balance is derived, not stored. For example, a member with 500 points on a
            // voucher totalling 120 gets IntegralBalance 380.
            dto.IntegralBalance = dto.MemberIntegral - dto.ThisTotalIntegral;

            // The service is resolved on every call, even when no marketing organ id is set.
            IMarketingOrganService svcMarketingOrgan = ServiceFactory.getService<IMarketingOrganService>();
            //营销机构
            if (dto.IdmarketingOrgan != null)
            {
                // Performs one service lookup per loaded voucher. The result replaces any
                // MarketingOrgan already on the DTO.
                MarketingOrganDTO organDTO = svcMarketingOrgan.FindById(dto.IdmarketingOrgan);
                dto.MarketingOrgan = organDTO;
            }
        }
    }

    /// <summary>
    /// 积分设置单明细 的业务对象组件，实现服务接口
    /// </summary>
    public class IntegralForGiftDetail : BusinessEntityTemplate<IntegralForGiftDetailDTO>
    {
    }

    /// <summary>
    /// 积分赠送单的引用同步
    /// </summary>
    public class IntegralForGiftSysncReference : Ufida.T.BAP.BusinessApplication.Util.SyncReference.AbstractSyncReference
    {

        /// <summary>
        /// 单个dto同步引用属性Member,Warehouse,Store,MemberType,Partner
        /// </summary>
        /// <param name="newDTO"></param>
        public override void SyncReferenceProperty(DTO newDTO, DTO oldDTO, bool withDetail)
        {
            // The base handling always runs first. NeedSyncReference can then stop the reference
            // loading below.
            base.SyncReferenceProperty(newDTO, oldDTO, withDetail);
            if (!this.NeedSyncReference(newDTO))
                return;
            List<DTO> dtoList = new List<DTO>();
            // The new and old DTOs, whichever are present, are synced together as one batch, so
            // each reference type is queried once for both.
            if (newDTO != null)
                dtoList.Add(newDTO);
            if (oldDTO != null)
                dtoList.Add(oldDTO);

            this.SyncReferenceProperty(withDetail, dtoList);
        }

        /// <summary>
        /// Header references are filled in a fixed sequence: member, warehouse, store, member type
        /// and partner. Each one uses its own foreign-key field and select list from
        /// SelectFieldsByName.
        /// </summary>
        public void SyncReferenceProperty(bool withDetail, IList<DTO> integralForGiftDTOList)
        {
            //会员
            string memberSelectedFields = "Member";
            string memberSelect = SelectFieldsByName(memberSelectedFields);
            base.SyncReferenceProperty(integralForGiftDTOList, new Ufida.T.AA.DR.DTO.MemberDTO(), "idmember", memberSelectedFields, memberSelect);

            string warehouseSelectedFields = "Warehouse";
            //查询零售仓
            string warehouseSelect = SelectFieldsByName(warehouseSelectedFields);
            base.SyncReferenceProperty(integralForGiftDTOList, new WarehouseDTO(), "idwarehouse", warehouseSelectedFields, warehouseSelect);

            string storeSelectedFields = "Store";
            string storeSearch = SelectFieldsByName(storeSelectedFields);
            base.SyncReferenceProperty(integralForGiftDTOList, new Ufida.T.AA.DR.DTO.StoreDTO(), "idstore", storeSelectedFields, storeSearch);

            string memberTypeSelectedFields = "MemberType";
            string memberTypeSearch = SelectFieldsByName(memberTypeSelectedFields);
            base.SyncReferenceProperty(integralForGiftDTOList, new Ufida.T.AA.DR.DTO.MemberTypeDTO(), "idmemberType", memberTypeSelectedFields, memberTypeSearch);

            string partnerSelectedFields = "Partner";
            string partnerSelect = SelectFieldsByName(partnerSelectedFields);
            base.SyncReferenceProperty(integralForGiftDTOList, new PartnerDTO(), "idpartner", partnerSelectedFields, partnerSelect);

            //商品
            if (withDetail == false) return;

            // The detail list is created once, outside the loop over headers. It is then passed to
            // the list overload, which fills Inventory, Unit and Warehouse on each line.
            IList<DTO> detailDTOList = new List<DTO>();
            foreach (DTO integralForGiftDTO in integralForGiftDTOList)
            {
                //取子表引用属性进行同步
                foreach (IntegralForGiftDetailDTO integralForGiftDetailDTO in ((IntegralForGiftDTO)integralForGiftDTO).Details)
                {
                    detailDTOList.Add(integralForGiftDetailDTO);
                }

                // The dynamic field is set on the first line only, and only for the length of the
                // SyncReferenceProperty call that follows.
                if (detailDTOList.Count >= 1)
                {
                    //因为子表转换为list时大量数据只有几条数据要求引用同步所以这里需要用中间变量传递值
                    detailDTOList[0].SetDynamicFieldValue("MESyncFlagForCount", 600);
                }
                SyncReferenceProperty(detailDTOList);
                // This removal mirrors the set above. The Count check keeps an empty detail list
                // from being indexed.
                if (detailDTOList.Count >= 1)
                {
                    //这里获取到值后将其清除
                    detailDTOList[0].RemoveDynamicFieldValue("MESyncFlagForCount");
                }
            }
        }

        /// <summary>
        /// 同步引用属性的方法，用于List查询
        /// </summary>
        /// <param name="dtoList"></param>
        public override void SyncReferenceProperty(IList<DTO> dtoList)
        {
            //商品
            string inventorySelectedFields = "Inventory";
            // Builds the inventory select list on every call. That list includes the user-defined
            // inventory fields as well as several nested references.
            string inventorySearch = SelectFieldsByName(inventorySelectedFields);
            base.SyncReferenceProperty(dtoList, new InventoryDTO(), "idinventory", inventorySelectedFields, inventorySearch);
            //计量单位
            string unitSelectedFields = "Unit";
            string unitSelect = SelectFieldsByName(unitSelectedFields);
            // Each line's Unit is filled from its idunit field, separately from the unit nested
            // inside the inventory.
            base.SyncReferenceProperty(dtoList, new UnitDTO(), "idunit", unitSelectedFields, unitSelect);
            //仓库
            string warehouseSelectedFields = "Warehouse";
            //查询零售仓
            string warehouseSelect = SelectFieldsByName(warehouseSelectedFields);
            // The line-level warehouse comes from the line's own idwarehouse field. The
            // inventory's default warehouse arrives through the inventory select list.
            base.SyncReferenceProperty(dtoList, new WarehouseDTO(), "idwarehouse", warehouseSelectedFields, warehouseSelect);


        }




        /// <summary>
        /// Maps a reference name to its select text. Any name without a case throws a plain
        /// Exception, so new reference types need a case here.
        /// </summary>
        private string SelectFieldsByName(string FieldsName)
        {
            switch (FieldsName)
            {
                // The Name field appears twice in the member select text, exactly as written.
                case "Member": return "MemberDTO.{Id,Code,Name,balanceintegral,MemberState,CardCode,Name,ts}";
                case "Warehouse": return "WarehouseDTO.{Id,Code,Name}";
                case "Store": return "StoreDTO.{Id,Code,Name}";
                case "MemberType": return "MemberTypeDTO.{ID,Code,Name}";
                case "Partner": return "PartnerDTO.{Id,Code,Name}";
                // The text returned by GetInventoryUserDefineFields is inserted straight before
                // Userfreeitem0, with no separator added here.
                case "Inventory": return "InventoryDTO.{Id,Code,Name,Specification,Shorthand,InvSCost,MadeRecordDate,IsLaborCost,idunit,IsSingleUnit,IdUnitByStock,UnitByStock," + SCMUserDefineField.GetInventoryUserDefineFields(string.Empty, string.Empty, false, true) + "Userfreeitem0,Userfreeitem1,Userfreeitem2,Userfreeitem3,Userfreeitem4,Userfreeitem5,Userfreeitem6,Userfreeitem7,Userfreeitem8,Userfreeitem9,MustInputFreeitem0,MustInputFreeitem1,MustInputFreeitem2,MustInputFreeitem3,MustInputFreeitem4,MustInputFreeitem5,MustInputFreeitem6,MustInputFreeitem7,MustInputFreeitem8,MustInputFreeitem9,ControlRangeFreeitem0,ControlRangeFreeitem1,ControlRangeFreeitem2,ControlRangeFreeitem3,ControlRangeFreeitem4,ControlRangeFreeitem5,ControlRangeFreeitem6,ControlRangeFreeitem7,ControlRangeFreeitem8,ControlRangeFreeitem9,Expired},InventoryDTO.Warehouse.{ID,Code,Name},InventoryDTO.Unit.{ID,Code,Name,isMainUnit,ChangeType1,isSingleUnit,ChangeRate},InventoryDTO.valueType.{id,code,name},InventoryDTO.InventoryClass.{ID,Code,Name},InventoryDTO.ProductInfo.{ID,Code,Name},InventoryDTO.MarketingOrgan.{ID,Code,Name}";
                // The unit's conversion type is loaded as a nested reference, with only its ID and
                // Code.
                case "Unit": return "UnitDTO.{ID,Name,Code,isMainUnit,IsSingleUnit,ChangeRate,idUnitGroup,IsGroup},UnitDTO.ChangeType1.{ID,Code}";
                default: throw new Exception();
            }
        }

    }



    /// <summary>
    /// 积分储值单 的业务对象组件，实现服务接口
    /// </summary>
    public class IntegralForStorage : BusinessVoucherTemplate<IntegralForStorageDTO>
    {
        /// <summary>
        /// 单个dto同步数据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public override IntegralForStorageDTO FindById(object id)
        {
            // Unlike IntegralForGift, every finder here, including FindById, syncs references and
            // adds nothing else.
            IntegralForStorageDTO dto = base.FindById(id);
            if (dto != null)
            {
                SyncReferenceHelper.SyncReferenceProperty(dto, null);
            }
            return dto;
        }

        /// <summary>
        /// The same pattern applies to all four navigation finders: call the base, then sync
        /// references only when a record came back.
        /// </summary>
        public override IntegralForStorageDTO FindFirst(out int totalCount, IntegralForStorageDTO dto, string whereOql, int standandLevel)
        {
            IntegralForStorageDTO integralForStorageDTO = base.FindFirst(out totalCount, dto, whereOql, standandLevel);
            if (integralForStorageDTO != null)
                SyncReferenceHelper.SyncReferenceProperty(integralForStorageDTO, null);
            return integralForStorageDTO;
        }

        public override IntegralForStorageDTO FindLast(out int totalCount, IntegralForStorageDTO dto, string whereOql, int standandLevel)
        {
            IntegralForStorageDTO integralForStorageDTO = base.FindLast(out totalCount, dto, whereOql, standandLevel);
            if (integralForStorageDTO != null)
                SyncReferenceHelper.SyncReferenceProperty(integralForStorageDTO, null);

            return integralForStorageDTO;
        }

        public override IntegralForStorageDTO FindNext(out int totalCount, IntegralForStorageDTO dto, out int currentIndex, string whereOql, int standandLevel)
        {
            IntegralForStorageDTO integralForStorageDTO = base.FindNext(out totalCount, dto, out currentIndex, whereOql, standandLevel);
            if (integralForStorageDTO != null)
                SyncReferenceHelper.SyncReferenceProperty(integralForStorageDTO, null);
            return integralForStorageDTO;
        }

        public override IntegralForStorageDTO FindPrevious(out int totalCount, IntegralForStorageDTO dto, out int currentIndex, string whereOql, int standandLevel)
        {
            IntegralForStorageDTO integralForStorageDTO = base.FindPrevious(out totalCount, dto, out currentIndex, whereOql, standandLevel);
            if (integralForStorageDTO != null)
                SyncReferenceHelper.SyncReferenceProperty(integralForStorageDTO, null);
            return integralForStorageDTO;
        }

        /// <summary>
        /// 单据类型编码
        /// </summary>
        public override string VoucherTypeCode
        {
            get { return "ME28"; }
        }

        /// <summary>
        /// 所属模块
        /// </summary>
        public override string Module
        {
            get { return "ME"; }
        }


        /// <summary>
        /// Both lifecycle hooks only delegate to the base, so creation and update behave exactly as
        /// in BusinessVoucherTemplate.
        /// </summary>
        protected override void OnCreated()
        {
            base.OnCreated();
        }

        protected override void OnUpdated()
        {
            base.OnUpdated();
        }

    }

    /// <summary>
    /// 积分储值单的引用同步
    /// </summary>
    public class IntegralForStorageSysncReference : Ufida.T.BAP.BusinessApplication.Util.SyncReference.AbstractSyncReference
    {

        /// <summary>
        /// 单个dto同步引用属性门店,营销机构，明细的会员
        /// </summary>
        /// <param name="newDTO"></param>
        public override void SyncReferenceProperty(DTO newDTO, DTO oldDTO, bool withDetail)
        {
            // Same guard order as the gift synchronizer: the base runs first, then
            // NeedSyncReference may skip the reference loading.
            base.SyncReferenceProperty(newDTO, oldDTO, withDetail);
            if (!this.NeedSyncReference(newDTO))
                return;
            List<DTO> dtoList = new List<DTO>();
            if (newDTO != null)
                dtoList.Add(newDTO);
            if (oldDTO != null)
                dtoList.Add(oldDTO);

            this.SyncReferenceProperty(withDetail, dtoList);
        }

        /// <summary>
        /// Header handling fills Store in one batched call. It then loads MarketingOrgan one
        /// voucher at a time, because it goes through FindMarket rather than the batch overload.
        /// </summary>
        public void SyncReferenceProperty(bool withDetail, IList<DTO> integralForStorageDTOList)
        {
            string storeSelectField = "Store";
            string storeSelect = SelectFieldsByName(storeSelectField);
            base.SyncReferenceProperty(integralForStorageDTOList, new Ufida.T.AA.DR.DTO.StoreDTO(), "idstore", storeSelectField, storeSelect);

            foreach (IntegralForStorageDTO integralForStorageDTO in integralForStorageDTOList)
            {
                //营销机构
                if (integralForStorageDTO.MarketingOrgan == null && integralForStorageDTO.IdmarketingOrgan != null)
                {

                    integralForStorageDTO.MarketingOrgan = FindMarket(integralForStorageDTO.IdmarketingOrgan.ToString());
                }
            }



            //遍历子表信息
            if (withDetail == true)
            {
                //子表的引用同步是给子表的字段与名称编号赋值
                IList<DTO> detailDTOList = new List<DTO>();
                // Walks each storage voucher's ForStorageDetails. As in the gift synchronizer, the
                // detail list is created once, outside this loop.
                foreach (DTO cardTypeDTO in integralForStorageDTOList)
                {
                    //取子表引用属性进行同步
                    foreach (IntegralForStorageDetailDTO integralForStorageDetailDTO in ((IntegralForStorageDTO)cardTypeDTO).ForStorageDetails)
                    {
                        detailDTOList.Add(integralForStorageDetailDTO);
                    }

                    // Same scoping of the dynamic field as in the gift synchronizer: it is set on
                    // the first line before the detail sync and removed right after.
                    if (detailDTOList.Count >= 1)
                    {
                        //因为子表转换为list时大量数据只有几条数据要求引用同步所以这里需要用中间变量传递值
                        detailDTOList[0].SetDynamicFieldValue("MESyncFlagForCount", 600);
                    }
                    SyncReferenceProperty(detailDTOList);
                    if (detailDTOList.Count >= 1)
                    {
                        //这里获取到值后将其清除
                        detailDTOList[0].RemoveDynamicFieldValue("MESyncFlagForCount");
                    }
                }
            }
        }

        /// <summary>
        /// 同步引用属性的方法，用于List查询
        /// </summary>
        /// <param name="dtoList"></param>
        public override void SyncReferenceProperty(IList<DTO> dtoList)
        {
            // Detail lines only need their Member reference, loaded with the wide member select
            // list below.
            string memberSelectField = "Member";
            string memberSelect = SelectFieldsByName(memberSelectField);
            base.SyncReferenceProperty(dtoList, new Ufida.T.AA.DR.DTO.MemberDTO(), "idmember", memberSelectField, memberSelect);


        }

        /// <summary>
        /// Only Member and Store are known here. Any other name throws a plain Exception.
        /// </summary>
        private string SelectFieldsByName(string FieldsName)
        {
            switch (FieldsName)
            {
                case "Member":
                    // Besides the member's own columns, this also loads display fields for its
                    // type, store, partner class, person, district, partner and several enumerated
                    // properties.
                    return "MemberDTO.{CreatedTime,iddistrict,idmemberType,idpartner,Uid,idpartnerClass,idperson,idsourceVoucherType,idstore,MSN,QQ,Memo,Code,BirthDate,StorageTimes,BalanceStorage,Email,Ts,UpdatedBy,CardCode,MemberState,BalanceInteForStorage,BalanceIntegral,BalanceTotalStorage,TotalStorage,TotalIntegral,TotalConsumTimes,TotalAmount,Telephone,Password,Nation,Name,OpenStorage,OpenIntegral,OpenConsumTimes,OpenAmount,EffectiveDate,ExpirationDate,SequenceNumber,Address,Sex,Mobilephone,ZipCode,ImageFile,IdentificationCode,IdentificationType,Post,Occupation,CardPrintDate,IsWritedCard,ID,Shorthand,LogoutBalanceStorage,IsAutoPartner,LastConsumDate},MemberDTO.MemberType.{ID,Code,Name},MemberDTO.Store.{ID,Code,Name},MemberDTO.PartnerClass.{ID,Code,Name},MemberDTO.Person.{ID,Code,Name},MemberDTO.District.{ID,Code,Name},MemberDTO.Partner.{ID,Code,Name},MemberDTO.MemberState.{ID,Code,Name},MemberDTO.Sex.{ID,Code,Name},MemberDTO.Nation.{ID,Code,Name},MemberDTO.IdentificationType.{ID,Code,Name}";
                case "Store":
                    // Store select text with nested department, customer, settlement customer,
                    // marketing organ, person and warehouse references.
                    return "StoreDTO.{CreatedTime,idcustomer,iddepartment,iddistrict,idmarketingOrgan,idperson,idsettlementCustomer,idwarehouse,Memo,Code,BranchDistributionWay,Ts,UpdatedBy,CashShieldNum,IsDeductionForePost,Address,Telephone,Abbreviation,StoreType,Name,CheckAddress,idReceiveSettleStyle,SequenceNumber,Disabled,ID,Shorthand},StoreDTO.District.{ID,Code,Name},StoreDTO.ReceiveSettleStyle.{ID,Code,Name},StoreDTO.Department.{ID,Code,Name},StoreDTO.Customer.{ID,Code,Name},StoreDTO.SettlementCustomer.{ID,Code,Name},StoreDTO.MarketingOrgan.{ID,Code,Name},StoreDTO.Person.{ID,Code,Name},StoreDTO.Warehouse.{ID,Code,Name},StoreDTO.BranchDistributionWay.{ID,Code,Name},StoreDTO.StoreType.{ID,Code,Name}";
                default: throw new Exception();
            }

        }

        /// <summary>
        /// 按ID查找营销机构
        /// </summary>
        /// <param name="idMarketingOrgan"></param>
        /// <returns></returns>
        private MarketingOrganDTO FindMarket(string idMarketingOrgan)
        {
            NewDTOPersister dtoPersister = new NewDTOPersister();


            // The result is cast with "as", so a result that is not a MarketingOrganDTO comes back
            // as null rather than throwing.
            return dtoPersister.SearchByID(new MarketingOrganDTO(), idMarketingOrgan) as MarketingOrganDTO;
        }
    }


    /// <summary>
    /// 积分点钞设置机 的业务对象组件，实现服务接口
    /// </summary>
    public class IntegralSteadCashSetting : BusinessEntityTemplate<IntegralSteadCashSettingDTO>
    {
        /// <summary>
        /// 新增（修改操作也会调用）
        /// </summary>
        protected override void Create()
        {
            // Creation persists the DTO and its nested layers in one SaveMultilayer call, with
            // CheckExist set on the command.
            NewDTOPersister persistor = new NewDTOPersister();
            persistor.SaveMultilayer(this.DTO, new OqlCommand()
            {
                CheckExist = true
            });
        }
    }


    /// <summary>
    /// 积分调整单 的业务对象组件，实现服务接口
    /// </summary>
    public class IntegralAdjust : BusinessEntityTemplate<IntegralAdjustDTO>
    {
        /// <summary>
        /// Expects ids as a comma-separated list of plain or single-quoted identifiers, for example
        /// "'a1','b-2'". It returns a list of members that carry only ID, Code, Ts and the two
        /// integral balances.
        /// </summary>
        public IList<Ufida.T.AA.DR.DTO.MemberDTO> GetMemberDTOList(string ids)
        {
            // A null input is treated as an empty string. That splits into one empty part, which
            // fails the pattern and yields an empty list.
            foreach (string idPart in (ids ?? string.Empty).Split(','))
            {
                // Every part must be letters, digits or hyphens, optionally wrapped in single
                // quotes. Any part containing a space, for example, returns an empty list before a
                // query runs.
                if (!Regex.IsMatch(idPart.Trim(), @"^'?[0-9A-Za-z\-]+'?$"))
                    return new List<Ufida.T.AA.DR.DTO.MemberDTO>();
            }
            DBSession db = DBSessionFactory.getDBSession();
            NewDTOPersister persister = new NewDTOPersister();
            // The ids text is placed inside the "in (...)" clause exactly as given. The table name
            // comes from the ORM mapping of MemberDTO.
            string sql = "select " + "ID,Code,BalanceIntegral,TotalIntegral,ts" + " from " + ORM.getTableName(new Ufida.T.AA.DR.DTO.MemberDTO()) + " where id in(" + ids + ")";
            DataTable dt = db.findTable(sql).DataTable;
            IList<Ufida.T.AA.DR.DTO.MemberDTO> list = new List<Ufida.T.AA.DR.DTO.MemberDTO>();
            foreach (DataRow row in dt.Rows)
            {
                Ufida.T.AA.DR.DTO.MemberDTO dto = new Ufida.T.AA.DR.DTO.MemberDTO();
                // ID keeps the raw database value, while Code and Ts are converted to strings. A
                // null Code gives an empty string through Convert.ToString.
                dto.ID = row["id"];
                dto.Code = Convert.ToString(row["Code"]);
                dto.Ts = row["ts"].ToString();
                // Both integral columns go through MECommonHelper.SqlTypeToDecimal rather than a
                // direct cast.
                dto.BalanceIntegral = MECommonHelper.SqlTypeToDecimal(row["BalanceIntegral"]);
                dto.TotalIntegral = MECommonHelper.SqlTypeToDecimal(row["TotalIntegral"]);
                list.Add(dto);
            }
            return list;
        }
    }
}
