/*
 * Runs the points-for-gift voucher (type code "ME25") through create, update, delete, copy, audit
 * and unaudit, keeping its out-stock state, the dispatch record generated from it through
 * IOtherDispatch, and the member points rows written through IMember in step. Two instance fields
 * are shared state. isAllLaborCost is filled by SetIsAllLaborCost. isAutoGenerateSaleOut is filled
 * by SetIsAutoGenerateSaleOut, which reads the first flag, so each entry point calls them in that
 * order. When BusinessContext.AuditProcessTable["ME25"] is false, points are deducted at save
 * time; when it is true, they are deducted by Audit instead. The query methods append the
 * data-permission condition from DataAuthSqlBuilder for "ME"/"ME25" and escape literals with
 * EscapeSql.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DR.Interface;
using Ufida.T.AA.DTO;
using Ufida.T.BAP.Base;
using Ufida.T.ME.BE;
using Ufida.T.ME.DTO;
using Ufida.T.ME.Interface;
using Ufida.T.PRT.Interface;
using Ufida.T.SM.VoucherSetting.DTO;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.ST.DTO;
using Ufida.T.ST.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.BAP.BusinessApplication.Util.SyncReference;
using Ufida.T.DR.Base;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.RE.DTO;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.Dal;
using Ufida.T.BAP.BusinessApplication.Voucher;
using Ufida.T.BAP.BusinessApplication.DataAuth;

namespace Ufida.T.ME.BP
{
    using DTO = Ufida.T.EAP.Domains.DTO;

    /// <summary>
    /// Business-process class for IntegralForGift vouchers; every voucher-type, code and data-auth
    /// call in it passes the literal "ME25", and persistence goes through base.Be.
    /// </summary>
    public class IntegralForGiftBP : BusinessVoucherBpBase<IntegralForGift, IntegralForGiftDTO>
    {
        /// <summary>
        /// 记录日志
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger("IntegralForGiftService");

        #region 成员变量
        /// <summary>
        /// 是否全是劳务商品
        /// </summary>
        private bool isAllLaborCost = true;
        /// <summary>
        /// 单据类型服务
        /// </summary>
        private IVoucherTypeService voucherTypeSrv = Ufida.T.EAP.Aop.ServiceFactory.getService<IVoucherTypeService>();
        /// <summary>
        /// 会员服务
        /// </summary>
        private IMember memberService = Ufida.T.EAP.Aop.ServiceFactory.getService<IMember>();
        /// <summary>
        /// Set to true only inside SetIsAutoGenerateSaleOut and forced back to false there only
        /// when isAllLaborCost is true; nothing else resets it.
        /// </summary>
        private bool isAutoGenerateSaleOut=false;//判断是否自动生成销售出库单


        #endregion

        /// <summary>
        /// Builds a new voucher from the base instance, then fills in store, warehouse,
        /// AutoOutStock and marketing organ defaults.
        /// </summary>
        public override IntegralForGiftDTO GetInstance(object args)
        {
            IntegralForGiftDTO integralForGiftDTO = base.GetInstance(args);
            //默认门店
            string storeId = CommonFunctionHelper.GetStoreID();
            // With no current store id, store and warehouse keep whatever base.GetInstance left in
            // them.
            if (!string.IsNullOrEmpty(storeId))
            {
                IStore store = Ufida.T.EAP.Aop.ServiceFactory.getService<IStore>();
                // The "as" cast gives null when the lookup returns nothing of this type, and the
                // store defaults are then skipped.
                StoreDTO storeDTO = store.FindById(storeId) as StoreDTO;
                if (storeDTO != null)
                {
                    integralForGiftDTO.Store = storeDTO;
                    integralForGiftDTO.Idstore = storeDTO.ID;
                    integralForGiftDTO.Warehouse = storeDTO.Warehouse;
                }
            }
            // Defaults to automatic out-stock, so SetIsAutoGenerateSaleOut will ask for a
            // generated dispatch record when the voucher holds goods lines.
            integralForGiftDTO.AutoOutStock = true;
            //默认营销组织
            IUserService userService = ServiceFactory.getService<IUserService>();
            UserDTO userDTO = userService.GetCurrentUser() as UserDTO;
            // Both the organ object and its id are copied from the current user so the two fields
            // agree.
            integralForGiftDTO.MarketingOrgan = userDTO.MarketingOrganDTO;
            integralForGiftDTO.IdmarketingOrgan = userDTO.IdMarketingOrgan;
            return integralForGiftDTO;
        }

        /// <summary>
        /// 同步明细中引用属性（如客商id，则业务员属性等）。
        /// </summary>
        /// <param name="detailDTOList">待处理的明细列表</param>
        public void SyncDetailRefernceProperties(IList<DTO> detailDTOList)
        {
            // Syncs reference properties of detail DTOs only; DispatchCheck calls it once per
            // temporary detail copy.
            AbstractSyncReference syncReference = new IntegralForGiftSysncReference();
            syncReference.SyncReferenceProperty(detailDTOList);
        }

        /// <summary>
        /// 同步引用属性(包含明细)
        /// </summary>
        /// <param name="withDetail">是否同步明细</param>
        /// <param name="dtoList"></param>
        public void SyncReferenceProperty(bool withDetail, IList<DTO> dtoList)
        {
            // Same sync, but on header DTOs, with withDetail deciding whether their details are
            // synced as well.
            new IntegralForGiftSysncReference().SyncReferenceProperty(withDetail, dtoList);
        }

        #region 新增

        /// <summary>
        /// 新增积分兑换礼品记录
        /// 1.对象关系表
        /// 2.更新通用信息
        /// 3.校验
        /// 4.是否启用条码管理(启用的话，设置单据条接信息)
        /// 5.出库状态是“未出库”
        /// 6.审核状态
        /// 7.插入数据
        /// 8.添加冻结
        /// 9.记录日志
        /// </summary>
        /// <param name="dto"></param>
        public override void Create(IntegralForGiftDTO dto)
        {

            #region 对象关系表
            // The null old DTO makes the sync treat every reference as new; Update passes the
            // saved old DTO instead.
            SyncReferenceHelper.SyncReferenceProperty(dto, null);
            #endregion

            #region 更新通用信息
            // Header warehouse and ExistingQuantity are normalised before validation so
            // CheckUpdate sees the final values.
            OperateCommonField(dto);
            #endregion

            #region 校验
            // Throws before anything is persisted, so a rejected voucher leaves no code, dispatch
            // or points behind.
            CheckUpdate(dto);
            #endregion

            #region 是否启用条码管理(启用的话，设置单据条接信息)
            //是否启用条码管理
            if (MECommonHelper.IsBarCodeManaged())
            {
                // Writes barcode data onto the details under voucher type "ME25" when barcode
                // management is on.
                MECommonHelper.SetBarCodeInfo(dto, dto.Details, "ME25");
            }
            #endregion

            #region 出库状态是“未出库”
            // Must run before the out-stock decision below and before SetIsAutoGenerateSaleOut,
            // which both read the flag.
            SetIsAllLaborCost(dto);
            IEnumService enumService = ServiceFactory.getService<IEnumService>();
            // Every new voucher starts at "00"; with no audit process and only labor lines it is
            // moved to "01" straight away, because nothing has to be shipped.
            dto.OutStockState = enumService.getEnumValue("VoucherOutStockState", "00");
            if (!BusinessContext.AuditProcessTable["ME25"] && isAllLaborCost)
            {
                UpdateOutStockState(dto);
            }
            #endregion

            #region 审核状态
            // Persists the voucher first; code allocation, dispatch generation and point deduction
            // all follow and depend on the saved record.
            base.Be.Create(dto);
            #endregion

            #region 插入数据
            // Confirms the voucher code after the insert.
            this.voucherTypeSrv.DoCodeConcurrent("ME25", dto);

            // Example: AutoOutStock true, no audit process, one non-labor line gives
            // isAutoGenerateSaleOut true and a dispatch record is generated here.
            SetIsAutoGenerateSaleOut(dto);
            if (isAutoGenerateSaleOut)
            {
                // Same dynamic flag is set before every dispatch generate or delete in Create and
                // Update, and before the delete in Delete.
                dto.SetDynamicFieldValue("__Platform_CheckAssociationIfExist__", "0");
                IOtherDispatch dispatch = ServiceFactory.getService<IOtherDispatch>();
                // Builds the dispatch record from this voucher.
                RDRecordDTO rd = dispatch.AutoGenDispatch(dto) as RDRecordDTO;

                try
                {
                    // If saving the generated record fails, it is kept as a draft and the save is
                    // aborted with a BusinessException.
                    dispatch.Create(rd);
                }
                catch (BusinessException be)
                {
                    dispatch.AutoSaveDraft(rd); // 更新为草稿状态
                    // Business errors keep their own error code; any other exception is replaced
                    // by ME_IntegralForGift_00001 below.
                    throw new BusinessException(be.ErrorCode);
                }
                catch (Exception e)
                {
                    dispatch.AutoSaveDraft(rd);  // 更新为草稿状态
                    throw new BusinessException("ME_IntegralForGift_00001");
                }
            }
            #endregion

            #region 添加冻结
            // Without an audit process the points are taken at save time; with one, Audit takes
            // them instead.
            if (!BusinessContext.AuditProcessTable["ME25"])
            {
                AddIntegralDetail(dto);
            }

            #endregion
            #region 记录日志
            StringBuilder message = new StringBuilder();
            message.Append("新增积分兑换礼品记录时间日志/n单据编号：" + dto.Code + "/n");
            #endregion
        }

        #endregion

        #region 检查变更
        /// <summary>
        /// 检查变更
        /// </summary>
        /// <param name="dto"></param>
        private void CheckUpdate(IntegralForGiftDTO dto)
        {
            //单据日期验证
            ValidateHelper.CheckVoucherDate(dto);

            // 会员状态验证
            if (String.Compare(dto.Member.MemberState.Id, "1636", true) != 0 )
            {
                //会员被冻结或已停用或积累积分为0，请核对后再继续使用
                throw new BusinessException("ME_IntegralForGift_00003");
            }
        }

        #endregion

        #region 删除
        /// <summary>
        /// 删除积分兑换礼品记录
        /// </summary>
        /// <param name="dto"></param>
        public override void Delete(IntegralForGiftDTO dto)
        {
            // Refuses the delete when IsExecute says the voucher has already been carried out.
            if (IsExecute(dto))
            {
                throw new BusinessException("ME_IntegralForGift_00004");
            }

            #region 判断全部非劳务
            // Fills the labor flag for SetIsAutoGenerateSaleOut below.
            SetIsAllLaborCost(dto);
            #endregion

            #region 审核状态
            base.Be.Delete(dto);
            #endregion

            #region 发号器撤销号码
            // Releases the voucher number after the record is gone.
            voucherTypeSrv.DoBreakNumberCode("ME25", dto);
            #endregion

            #region 删除销售出库单
            // Removes the dispatch record generated from this voucher when one would have been
            // generated automatically.
            SetIsAutoGenerateSaleOut(dto);
            if (isAutoGenerateSaleOut)
            {
                try
                {
                    dto.SetDynamicFieldValue("__Platform_CheckAssociationIfExist__", "0");
                    IReceiveAndDispatch dispatch = ServiceFactory.getService<IOtherDispatch>();
                    dispatch.AutoDelete(dto);
                }
                catch (Exception)
                {
                    throw;
                }
            }
            #endregion

            #region 删除冻结
            // Reverses the save-time deduction only when no audit process applies, matching when
            // Create made it.
            if (!BusinessContext.AuditProcessTable["ME25"])
            {
                DeleteIntegralDetail(dto);
            }

            #endregion
        }

        #endregion

        #region 修改
        /// <summary>
        /// 修改积分兑换礼品记录
        /// </summary>
        /// <param name="dto"></param>
        public override void Update(IntegralForGiftDTO dto)
        {
            #region 检验
            IEnumService enumService = ServiceFactory.getService<IEnumService>();
            // The "01" item is fetched once and reused both for the guard below and in the
            // out-stock branch later.
            EnumItem outStockStateOutted = enumService.getEnumValue("VoucherOutStockState",
                "01");
            // A voucher that is already out-stocked cannot be edited.
            if (dto.OutStockState.Id == outStockStateOutted.Id)
                throw new BusinessException("ME_IntegralForGift_Error_00001");

            #endregion

            // The previous saved state must be supplied by the caller in the "__old_dto__" dynamic
            // field; it feeds the sync, the reversal of old points and the old-labor check below.
            IntegralForGiftDTO oldDTO = dto.GetDynamicFieldValue("__old_dto__") as IntegralForGiftDTO;

            #region 同步参照属性
            // Syncs references against the old state so changed references are detected.
            SyncReferenceHelper.SyncReferenceProperty(dto, oldDTO);
            #endregion

            #region 更新通用信息
            OperateCommonField(dto);
            #endregion

            #region 校验
            CheckUpdate(dto);

            #endregion

            #region 是否启用条码管理(启用的话，设置单据条接信息)
            //是否启用条码管理
            if (MECommonHelper.IsBarCodeManaged())
            {
                MECommonHelper.SetBarCodeInfo(dto, dto.Details, "ME25");
            }
            #endregion

            #region 还原冻结

            // Reverses the old deduction using the old voucher's member, code and total before the
            // new one is added further down.
            if (!BusinessContext.AuditProcessTable["ME25"])
            {
                DeleteIntegralDetail(oldDTO);
            }

            #endregion

            #region 重新赋值
            // Syncs again with no old DTO so the edited values are written onto the voucher.
            SyncReferenceHelper.SyncReferenceProperty(dto, null);
            #endregion


            #region 销售出库单
            // Recomputes the labor flag from the edited details.
            SetIsAllLaborCost(dto);
            if (!BusinessContext.AuditProcessTable["ME25"])
            {
                // With no audit process, an all-labor voucher is marked out-stocked right away, as
                // in Create.
                if (isAllLaborCost)//全是劳务商品
                {
                    UpdateOutStockState(dto);
                }
                else if (!dto.AutoOutStock && dto.OutStockState.Id == outStockStateOutted.Id)
                {
                    UpdateOutStockState(dto, false);
                }
            }
            #endregion

            #region 不修改单号
            // Code is reassigned from GetNewAutoCode before the update and confirmed with
            // DoCodeConcurrent after it.
            dto.Code = voucherTypeSrv.GetNewAutoCode("ME25", dto);
            #endregion

            #region 审核处理
            // Persists the edited voucher before any dispatch changes.
            base.Be.Update(dto);
            #endregion

            this.voucherTypeSrv.DoCodeConcurrent("ME25", dto);

            #region 插入数据
            //判断别的地方是否有出入库单据引用，有则报错
            bool isOldAllLaborCost = true;
            // Checks the old details, ignoring deleted lines, for at least one non-labor line.
            foreach (IntegralForGiftDetailDTO detailDTO in oldDTO.Details)
            {
                if (!detailDTO.Inventory.IsLaborCost
                    && detailDTO.Status != DTOStatus.ODeleted)
                {
                    isOldAllLaborCost = false;
                    break;
                }
            }

            // Deletes the old generated dispatch record when both old and new vouchers hold goods
            // and either the new voucher is auto out-stock or automatic out-stock has just been
            // switched off. Example: old AutoOutStock true, new false, goods lines in both: the
            // old record is deleted and no new one is generated below.
            if ((!dto.AutoOutStock && oldDTO.AutoOutStock && !isAllLaborCost && !isOldAllLaborCost)
                || (dto.AutoOutStock && !isAllLaborCost && !isOldAllLaborCost))
            {
                try
                {
                    dto.SetDynamicFieldValue("__Platform_CheckAssociationIfExist__", "0");
                    IReceiveAndDispatch dispatch = ServiceFactory.getService<IOtherDispatch>();
                    dispatch.AutoDelete(oldDTO);
                }
                catch (Exception)
                {
                    throw;
                }
            }

            // A new dispatch record is generated from the edited voucher when the auto rules still
            // hold.
            SetIsAutoGenerateSaleOut(dto);
            if (isAutoGenerateSaleOut)
            {
                IOtherDispatch dispatch = ServiceFactory.getService<IOtherDispatch>();
                dto.SetDynamicFieldValue("__Platform_CheckAssociationIfExist__", "0");
                RDRecordDTO rd = dispatch.AutoGenDispatch(dto) as RDRecordDTO;

                try
                {
                    // Any failure keeps the record as a draft and aborts with the generic
                    // ME_IntegralForGift_00001.
                    dispatch.Create(rd);
                }
                catch (Exception e)
                {
                    dispatch.AutoSaveDraft(rd);  // 更新为草稿状态
                    throw new BusinessException("ME_IntegralForGift_00001");
                }
            }
            #endregion

            #region 添加冻结
            // Adds the deduction for the edited total; it replaces the one reversed above.
            if (!BusinessContext.AuditProcessTable["ME25"])
            {
                AddIntegralDetail(dto);
            }

            #endregion

            #region 日志
            StringBuilder message = new StringBuilder();
            message.Append("再次保存积分兑换礼品记录时间日志/n单据编号：" + dto.Code + "/n");
            #endregion

        }


        /// <summary>
        /// 更新单据公共字段
        /// </summary>
        /// <param name="dto"></param>
        private void OperateCommonField(IntegralForGiftDTO dto)
        {
            // Used as a set of upper-cased warehouse ids, so ids that differ only in letter case
            // count as one warehouse.
            Dictionary<string, string> warehouses = new Dictionary<string, string>();
            WarehouseDTO tempWarehouse = dto.Warehouse;
            // The header warehouse is rebuilt from the details. It keeps a warehouse only when all
            // non-deleted lines that have one share the same id, and then it holds the last such
            // line's warehouse.
            dto.Warehouse = null;
            dto.Idwarehouse = null;


            foreach (IntegralForGiftDetailDTO detail in dto.Details)
            {

                if (detail.Status != DTOStatus.ODeleted)
                {
                    if (detail.Warehouse != null)
                    {
                        // Example: lines in W1 and W2 leave two keys and the header is cleared
                        // below; lines all in W1 leave one key and the header keeps W1.
                        dto.Warehouse = detail.Warehouse;


                        if (!warehouses.ContainsKey(detail.Warehouse.ID.ToString().ToUpper()))
                        {
                            warehouses.Add(detail.Warehouse.ID.ToString().ToUpper(), string.Empty);
                        }
                    }
                    // Every non-deleted line loses its cached ExistingQuantity.
                    detail.ExistingQuantity = null;
                }

            }
            // More than one warehouse, or none at all, leaves the header without a warehouse.
            if (warehouses.Count > 1)
            {
                dto.Warehouse = null;
            }
            else if (warehouses.Count == 0)
            {
                dto.Warehouse = null;
            }

            if (dto.Warehouse != null)
            {
                // Keeps the id in step with the object only when a single warehouse was found.
                dto.Idwarehouse = dto.Warehouse.ID;
            }
        }

        #endregion

        #region 审核

        /// <summary>
        /// 审核前校验
        /// </summary>
        /// <param name="dto"></param>
        public override void CheckBeforeAudit(IntegralForGiftDTO dto)
        {
            // Runs the base checks, then fills the labor flag for this audit.
            base.CheckBeforeAudit(dto);

            SetIsAllLaborCost(dto);

        }

        /// <summary>
        /// 审核积分兑换礼品记录
        /// </summary>
        /// <param name="dto"></param>
        public override void Audit(IntegralForGiftDTO dto)
        {
            // Fills the labor flag before the out-stock and dispatch decisions below.
            SetIsAllLaborCost(dto);
            #region 修改出库状态
            // An all-labor voucher is marked out-stocked before the base audit, since nothing has
            // to be shipped.
            if (isAllLaborCost)//全是劳务商品
            {
                UpdateOutStockState(dto);
            }

            #endregion

            #region 审核处理
            base.Be.Audit(dto);
            #endregion

            #region 销售出库
            // isAudit true lets the dispatch record be generated even when an audit process is
            // configured.
            SetIsAutoGenerateSaleOut(dto, true);
            if (isAutoGenerateSaleOut)
            {
                IOtherDispatch dispatch = ServiceFactory.getService<IOtherDispatch>();
                RDRecordDTO rd = dispatch.AutoGenDispatch(dto) as RDRecordDTO;

                try
                {
                    // On failure the generated record is kept as a draft and the audit is aborted
                    // with ME_IntegralForGift_00001.
                    dispatch.Create(rd);
                }
                catch (Exception e)
                {
                    dispatch.AutoSaveDraft(rd);  // 更新为草稿状态
                    throw new BusinessException("ME_IntegralForGift_00001");
                }
            }
            #endregion

            #region 添加会员积分列表
            // Audit deducts the points without checking the audit-process setting.
            AddIntegralDetail(dto);
            #endregion
        }

        /// <summary>
        /// 弃审积分兑换礼品记录
        /// </summary>
        /// <param name="dto"></param>
        public override void Unaudit(IntegralForGiftDTO dto)
        {
            IEnumService enumService = ServiceFactory.getService<IEnumService>();

            #region 修改出库状态
            SetIsAllLaborCost(dto);
            // A manual out-stock voucher that is already "01" and has goods lines cannot be
            // unaudited; an all-labor voucher is moved back to "00" instead.
            if (!dto.AutoOutStock && dto.OutStockState != null
                && dto.OutStockState.Id == enumService.getEnumValue("VoucherOutStockState",
                "01").Id && !isAllLaborCost)
            {
                throw new BusinessException("ME_IntegralForGift_00002");
            }
            else if (isAllLaborCost)
            {//全是劳务商品
                UpdateOutStockState(dto, false);
            }

            #endregion

            #region 弃审处理
            // Base unaudit runs after the out-stock state has been adjusted.
            base.Be.Unaudit(dto);
            #endregion

            #region 删除销售出库
            // isAudit true applies the same generation rule as Audit, so the record Audit
            // generated is the one removed here.
            SetIsAutoGenerateSaleOut(dto, true);
            if (isAutoGenerateSaleOut)
            {
                try
                {
                    IReceiveAndDispatch dispatch = ServiceFactory.getService<IOtherDispatch>();
                    dispatch.AutoDelete(dto);
                }
                catch (Exception)
                {
                    throw;
                }
            }
            #endregion

            #region 删除添加的会员积分列表

            // Reverses the points without checking the audit-process setting, mirroring Audit.
            DeleteIntegralDetail(dto);

            #endregion
        }

        /// <summary>
        /// 添加会员列表
        /// </summary>
        /// <param name="dto"></param>
        private void AddIntegralDetail(IntegralForGiftDTO dto)
        {
            // Builds one points row of type "1642" for the voucher total; DeleteMemberIntergral
            // later finds rows by this same type and the voucher code.
            MemberIntegralDetailsDTO memberIntegralDetailsDTO = new MemberIntegralDetailsDTO();
            memberIntegralDetailsDTO.IntegralType = new EnumItem();
            memberIntegralDetailsDTO.IntegralType.Id = "1642";

            // Loads the member again by id instead of using dto.Member, so Uid below comes from
            // the stored member.
            memberIntegralDetailsDTO.Member = memberService.FindById(dto.Idmember);
            memberIntegralDetailsDTO.Idmember = dto.Idmember;
            // The row carries the whole voucher total ThisTotalIntegral, not per-line amounts.
            memberIntegralDetailsDTO.Integral = dto.ThisTotalIntegral;
            memberIntegralDetailsDTO.VoucherCode = dto.Code;
            memberIntegralDetailsDTO.CreateDate = dto.VoucherDate;
            memberIntegralDetailsDTO.Maker = dto.Maker;
            memberIntegralDetailsDTO.IntegralChangeReason = "兑换礼品积分";
            memberIntegralDetailsDTO.IdmarketingOrgan = dto.IdmarketingOrgan;

            // Always records the row; it is passed to DeducteIntegralDetailsDTOs only when the
            // loaded member's Uid is positive.
            memberService.AddMemberIntegralDetail(memberIntegralDetailsDTO);
            if (memberIntegralDetailsDTO.Member.Uid > 0)
            {
                List<MemberIntegralDetailsDTO> details = new List<MemberIntegralDetailsDTO>();
                details.Add(memberIntegralDetailsDTO);
                memberService.DeducteIntegralDetailsDTOs(details, true);
            }
        }

        /// <summary>
        /// 删除会员列表
        /// </summary>
        /// <param name="dto"></param>
        private void DeleteIntegralDetail(IntegralForGiftDTO dto)
        {
            // First removes the "1642" rows stored under this voucher code, then builds an
            // offsetting row.
            DeleteMemberIntergral(dto.Code);

            MemberIntegralDetailsDTO memberIntegralDetailsDTO = new MemberIntegralDetailsDTO();
            memberIntegralDetailsDTO.IntegralType = new EnumItem();
            // The offset row uses type "1640" with the voucher's total; it is not stored through
            // AddMemberIntegralDetail, only passed to DeducteIntegralDetailsDTOs when Uid is
            // positive.
            memberIntegralDetailsDTO.IntegralType.Id = "1640";

            memberIntegralDetailsDTO.Member = memberService.FindById(dto.Idmember);
            memberIntegralDetailsDTO.Idmember = dto.Idmember;
            memberIntegralDetailsDTO.Integral = dto.ThisTotalIntegral;
            memberIntegralDetailsDTO.VoucherCode = dto.Code;
            memberIntegralDetailsDTO.CreateDate = dto.VoucherDate;
            memberIntegralDetailsDTO.Maker = dto.Maker;
            memberIntegralDetailsDTO.IntegralChangeReason = "兑换礼品积分对冲";
            memberIntegralDetailsDTO.IdmarketingOrgan = dto.IdmarketingOrgan;

            if (memberIntegralDetailsDTO.Member.Uid > 0)
            {
                List<MemberIntegralDetailsDTO> details = new List<MemberIntegralDetailsDTO>();
                details.Add(memberIntegralDetailsDTO);
                memberService.DeducteIntegralDetailsDTOs(details, true);
            }
        }

        #endregion

        #region 复制积分兑换礼品记录
        public override IntegralForGiftDTO Copy(IntegralForGiftDTO dto)
        {
            // Starts from the base copy, then resets code, out-stock state, points and print
            // count, and drops lines whose gift is no longer offered.
            IntegralForGiftDTO newDto = base.Copy(dto);
            IEnumService enumService = ServiceFactory.getService<IEnumService>();

            // The copy gets a fresh "ME25" code.
            newDto.Code = voucherTypeSrv.GetNewAutoCode("ME25", newDto);
            #region 出库状态
            // The copy always starts as not out-stocked.
            newDto.OutStockState = enumService.getEnumValue("VoucherOutStockState",
                "00");
            #endregion

            #region 可用积分
            // Keeps the member only when its state matches DR_MemberState "0002". Example: balance
            // 500 and total 120 give MemberIntegral 500 and IntegralBalance 380.
            if (newDto.Member.MemberState.Id == enumService.getEnumValue("DR_MemberState",
                "0002").Id)
            {

                newDto.MemberIntegral = Convert.ToDecimal(newDto.Member.BalanceIntegral);
                newDto.IntegralBalance = Convert.ToDecimal(newDto.Member.BalanceIntegral - newDto.ThisTotalIntegral);
            }
            else
            {
                // 明细行设置为空
                newDto.Member = null;
                // Without a usable member, both point figures are zeroed.
                newDto.MemberIntegral = 0M;
                newDto.IntegralBalance = 0M;
            }
            #endregion

            #region 同步参照属性
            // Syncs references on the copy as a new voucher.
            SyncReferenceHelper.SyncReferenceProperty(newDto, null);
            #endregion

            #region 过滤不在礼品期间的礼品
            // Gift windows are checked against the source voucher's date.
            DateTime voucherDate = dto.VoucherDate;
            IIntegralForGiftSetting integralForGiftSettingService = ServiceFactory.getService<IIntegralForGiftSetting>();

            #region 过滤积分兑换礼品表中会员类型不符的
            // The source voucher's member type picks which gift settings apply.
            object oldMemberType = dto.IdmemberType;
            #endregion

            // Walks backwards so RemoveAt(i) never shifts a line that has not been visited yet.
            for (int i = newDto.Details.Count - 1; i >= 0; i--)
            {
                IntegralForGiftDetailDTO inventorySaleOutDetailDto = newDto.Details[i];
                // Each kept line is rebound to the copy's id, marked unchanged and has its cached
                // stock quantity blanked.
                inventorySaleOutDetailDto.IdintegralForGiftDTO = newDto.ID;
                inventorySaleOutDetailDto.Status = DTOStatus.OUnchanged;
                inventorySaleOutDetailDto.SetDynamicFieldValue("ExistingQuantity", string.Empty);

                // Lines without an inventory are kept without any gift check.
                if (inventorySaleOutDetailDto.GetFieldValue("Inventory") != null)
                {
                    IList integralForGiftSettingDTOs = null; // 积分兑换礼品表对象
                    // Base condition: a gift setting for this inventory whose exchange begin and
                    // end dates enclose the voucher date.
                    string where = " IntegralForGiftSettingDTO.idinventory = '" + EscapeSql(inventorySaleOutDetailDto.Idinventory)
                        + "' AND " + TPDateTime.ToSQL(voucherDate) + " >= IntegralForGiftSettingDTO.ExchangeBegindate " +
                        "and " + TPDateTime.ToSQL(voucherDate) + "<= IntegralForGiftSettingDTO.ExchangeEnddate ";


                    // 先查询符合会员的，如果没查询到，再查询不限会员类型的
                    if (oldMemberType != null && !string.IsNullOrEmpty(oldMemberType.ToString()))
                    {
                        where +=
                            "and(exists(select 1 from ME_IntegralForGiftSetting_MemberType " +
                            "where idIntegralForGiftSettingDTO = IntegralForGiftSettingDTO.id " +
                            "and idmembertype = '" + EscapeSql(oldMemberType) + "' and idinventory = IntegralForGiftSettingDTO.idinventory))";
                        // First tries settings tied to the member type.
                        integralForGiftSettingDTOs = integralForGiftSettingService.FindList("ID", where);
                        // When none is found, retries accepting settings tied to that member type
                        // or with an empty or null member type.
                        if (integralForGiftSettingDTOs.Count == 0)
                        {
                            where = " IntegralForGiftSettingDTO.idinventory = '" + EscapeSql(inventorySaleOutDetailDto.Idinventory)
                            + "' AND " + TPDateTime.ToSQL(voucherDate) + " >= IntegralForGiftSettingDTO.ExchangeBegindate " +
                            "and " + TPDateTime.ToSQL(voucherDate) + "<= IntegralForGiftSettingDTO.ExchangeEnddate " +
                            "and(exists(select 1 from ME_IntegralForGiftSetting_MemberType " +
                            "where idIntegralForGiftSettingDTO = IntegralForGiftSettingDTO.id " +
                            "and idmembertype = '" + EscapeSql(oldMemberType) + "' and idinventory = IntegralForGiftSettingDTO.idinventory)" +
                            " or IntegralForGiftSettingDTO.membertype = '' or IntegralForGiftSettingDTO.membertype is null)";
                            integralForGiftSettingDTOs = integralForGiftSettingService.FindList("ID", where);
                        }
                    }
                    else
                    {
                        // With no member type, any setting in the date window for the inventory
                        // qualifies.
                        integralForGiftSettingDTOs = integralForGiftSettingService.FindList("ID", where);
                    }

                    if (integralForGiftSettingDTOs.Count == 0)
                    {
                        newDto.Details.RemoveAt(i);
                        newDto.ThisTotalIntegral = newDto.ThisTotalIntegral - inventorySaleOutDetailDto.NeedTotalIntegral;
                        if (newDto.Member != null)
                        {
                            newDto.IntegralBalance = Convert.ToDecimal(newDto.Member.BalanceIntegral - newDto.ThisTotalIntegral);
                        }
                    }
                }
            }
            #endregion

            #region 过滤非保存价格体系的库存,保存时再限制
            // Applies the price list to the remaining details.
            MECommonHelper.SyncInventoryUnitPriceList(newDto.Details);

            #endregion

            #region 送积分兑换礼品后至除连赠品以外其余明细随机带入对应商品的正常仓库（可用量的赋值）
            // Stock figures are only looked up when lines remain; busitypeid is blanked before the
            // lookup.
            if (newDto.Details.Count > 0)
            {
                ICurrentStock iCurrentStock = Ufida.T.EAP.Aop.ServiceFactory.getService<ICurrentStock>();
                newDto.SetDynamicFieldValue("busitypeid", string.Empty);
                iCurrentStock.GetBatchVoucherCurentStock(newDto);
            }
            #endregion

            #region 打印次数
            // The copy starts with a print count of zero.
            newDto.PrintCount = 0;
            #endregion

            return newDto;
        }
        #endregion

        #region 查询
        public override IntegralForGiftDTO FindById(Object id)
        {
            IntegralForGiftDTO integralForGiftDTO = base.FindById(id);
            // A missing record is reported as a concurrency error.
            if (integralForGiftDTO == null)
            {
                // 单据未找到 已被删除 或被其他用户修改,不能删除。
                //异常处理
                throw new BusinessException("BAP_ConcurrencyException");
            }
            NewDTOPersister persister = new NewDTOPersister();
            OqlCommand oqlCommand = new OqlCommand();

            // Re-queries by id, with the id escaped, to apply the data-permission filter.
            String oqlWhere = typeof(IntegralForGiftDTO).Name + ".ID = '" + EscapeSql(id) + "'";

            // The permission condition is appended only when one is configured.
            string sql = new DataAuthSqlBuilder().GetDataAuthSql("ME", "ME25", "findPage");
            if (!string.IsNullOrEmpty(sql))
            {
                oqlWhere += " and " + sql;
            }
            // The record exists, as shown above, so a count of zero under the filter means the
            // user may not see it and PR_UA_00011 is thrown.
            if (int.Parse(persister.GetCount(new IntegralForGiftDTO(), oqlWhere).ToString()) <= 0)
            {
                throw new BusinessException("PR_UA_00011");
            }


            return integralForGiftDTO;
        }

        /// <summary>
        /// 根据ID查询积分兑换礼品记录
        /// </summary>
        /// <param name="id">积分兑换礼品记录id</param>
        /// <returns></returns>
        public IntegralForGiftDTO FindByIdWithOutDetail(Object id)
        {
            NewDTOPersister persister = new NewDTOPersister();
            OqlCommand oqlCommand = new OqlCommand();

            // When IsAuthById returns true, the voucher is loaded with StandardLevel 0 and synced;
            // otherwise this method always throws.
            if (IsAuthById(id)) { //是否具有权限，解决dopost 中不能传入权限问题
                oqlCommand.StandardLevel = 0;
                IntegralForGiftDTO integralForGiftDTO = null;
                try
                {
                    // Any exception while loading or syncing is turned into a concurrency error.
                    integralForGiftDTO = persister.SearchByID(new IntegralForGiftDTO(), id, oqlCommand) as IntegralForGiftDTO;
                    SyncReferenceHelper.SyncReferenceProperty(integralForGiftDTO, null);
                }
                catch
                {
                    // 单据未找到 已被删除 或被其他用户修改,不能删除。
                    //异常处理
                    throw new BusinessException("BAP_ConcurrencyException");
                }
                return integralForGiftDTO;
            }
            else
            {
                String oqlWhere = typeof(IntegralForGiftDTO).Name + ".ID = '" + EscapeSql(id) + "'";
                // Counts without a permission filter: the record exists gives PR_UA_00011, it does
                // not exist gives a concurrency error.
                if (persister.GetCount(new IntegralForGiftDTO(), oqlWhere) > 0)
                {
                    throw new BusinessException("PR_UA_00011");
                }
                else
                {
                    // 单据未找到 已被删除 或被其他用户修改,不能删除。
                    //异常处理
                    throw new BusinessException("BAP_ConcurrencyException");
                }
            }
        }
        #endregion

        #region 修改出库状态
        /// <summary>
        /// 修改出库状态
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="outStock">true,已出库,false,未出库</param>
        public void UpdateOutStockState(IntegralForGiftDTO dto, bool outStock = true)
        {
            IEnumService enumservice = ServiceFactory.getService<IEnumService>();
            // The default true sets "01"; false sets "00". Only the DTO field changes; nothing is
            // saved here.
            if (outStock)
            {
                EnumItem eni = enumservice.getEnumValue("VoucherOutStockState",
                    "01");
                //修改出库状态为已出库
                dto.OutStockState = eni;
            }
            else
            {
                EnumItem eni = enumservice.getEnumValue("VoucherOutStockState",
                                    "00");
                //修改出库状态为未出库
                dto.OutStockState = eni;
            }
        }
        #endregion

        #region 联查销售出库单
        #region 反审核方法
        public void UpdateBack(DTO newDTO, DTO oldDTO, VoucherTypeDTO voucherTypeDTO, string operationType)
        {
            IEnumService enumservice = ServiceFactory.getService<IEnumService>();

            // Only "Delete" gives false; "Create", "Update" and every other operationType give
            // true.
            bool outStock = true;
            if (operationType == "Create")
            {
                outStock = true;
            }
            else if (operationType == "Update")
            {
                outStock = true;
            }
            else if (operationType == "Delete")
            {
                outStock = false;
            }
            else
            {
                outStock = true;
            }
            IntegralForGiftDTO dto = new IntegralForGiftDTO();
            // Only the id is filled, taken from the new record's SourceVoucherId field; the
            // out-stock state is written straight to that row.
            dto.ID = newDTO.GetFieldValue("SourceVoucherId");

            #region 修改出库状态
            if (outStock)
            {
                EnumItem eni = enumservice.getEnumValue("VoucherOutStockState",
                    "01");
                //修改出库状态为已出库
                dto.OutStockState = eni;
            }
            else
            {
                EnumItem eni = enumservice.getEnumValue("VoucherOutStockState",
                    "00");
                //修改出库状态为未出库
                dto.OutStockState = eni;
            }
            #endregion
            DBSession dbSession = DBSessionFactory.getDBSession();
            // Skips the write when the source id is missing; otherwise updates OutStockState with
            // a raw column value through direct SQL on the ORM table name, bypassing the BE layer.
            if (dto.ID != null && dto.OutStockState.Id == enumservice.getEnumValue("VoucherOutStockState",
                    "01").Id)
            {
                //修改为已出库
                String sql = "UPDATE " + ORM.getTableName(new IntegralForGiftDTO()) + " SET OutStockState='"
                         + "15" + "' WHERE ID='" + EscapeSql(dto.ID) + "'";

                dbSession.executeNonQuery(sql);
            }
            else if (dto.ID != null && dto.OutStockState.Id == enumservice.getEnumValue("VoucherOutStockState",
                    "00").Id)
            {
                //修改为未出库
                String sql = "UPDATE " + ORM.getTableName(new IntegralForGiftDTO()) + " SET OutStockState='"
                         + "305" + "' WHERE ID='" + EscapeSql(dto.ID) + "'";

                dbSession.executeNonQuery(sql);
            }
        }
        #endregion
        #endregion

        #region 放弃发货
        /// <summary>
        /// 销售出库单校验
        /// </summary>
        /// <param name="dto"></param>
        private void DispatchCheck(IntegralForGiftDTO dto)
        {
            // Holds detached copies of the lines so the stock lookup does not touch the voucher's
            // own details.
            IList<IntegralForGiftDetailDTO> details = new List<IntegralForGiftDetailDTO>();//用于过滤劳务商品

            #region 用于过滤劳务商品
            foreach (IntegralForGiftDetailDTO sourceDetailDto in dto.Details)
            {
                // Every line is copied whatever its status, with only inventory, unit, warehouse
                // and quantity, and marked unchanged.
                IntegralForGiftDetailDTO tempDetailDTO = new IntegralForGiftDetailDTO();
                tempDetailDTO.Idinventory = sourceDetailDto.Idinventory;
                tempDetailDTO.Inventory = sourceDetailDto.Inventory;
                tempDetailDTO.Idunit = sourceDetailDto.Idunit;
                tempDetailDTO.Unit = sourceDetailDto.Unit;
                tempDetailDTO.Idwarehouse = sourceDetailDto.Idwarehouse;
                tempDetailDTO.Warehouse = sourceDetailDto.Warehouse;
                tempDetailDTO.Quantity = sourceDetailDto.Quantity;
                tempDetailDTO.Status = DTOStatus.OUnchanged;

                IList<DTO> tempList = new List<DTO>();
                tempList.Add(tempDetailDTO);
                // Each copy is synced on its own through a one-item list.
                SyncDetailRefernceProperties(tempList);

                details.Add(tempDetailDTO);
            }
            #endregion

            #region 库存检查

            ICurrentStock istock = ServiceFactory.getService<ICurrentStock>();
            IntegralForGiftDTO newDto = new IntegralForGiftDTO();
            newDto.SetDynamicFieldValue("busitypeid", string.Empty);
            newDto.Details = details;
            // The stock lookup runs on a throwaway header that holds the copies.
            istock.GetBatchVoucherCurentStock(newDto);
            foreach (IntegralForGiftDetailDTO tempDetailDTO in newDto.Details)
            {
                // Any line without a warehouse, or whose ExistingQuantity converts to zero or
                // less, raises ME_IntegralForGift_00001; Convert.ToDecimal turns a null value into
                // 0, so a missing quantity fails too.
                if (tempDetailDTO.Idwarehouse == null)
                {
                    throw new BusinessException("ME_IntegralForGift_00001");
                }
                if (Convert.ToDecimal(tempDetailDTO.GetFieldValue("ExistingQuantity")) <= 0M)
                {
                    throw new BusinessException("ME_IntegralForGift_00001");
                }
            }
            #endregion
        }
        #endregion

        /// <summary>
        /// 检查是否已生成过单据
        /// </summary>
        /// <param name="sourceId"></param>
        /// <returns></returns>
        public bool CheckGenerateVoucher(object sourceId)
        {

            // True when at least one detail row of sourceId belongs to a header with the literal
            // OutStockState and VoucherState values in the condition.
            string where = string.Empty;

            where += " 1=1 AND IntegralForGift.OutStockState='305' \r\n                                                     AND IntegralForGift.VoucherState='189'  \r\n                                                     AND IntegralForGiftDetailDTO.idintegralForGiftDTO='"
                + EscapeSql(sourceId) + "'";
            OqlCommand oqlcom = new OqlCommand();
            oqlcom.WhereOql = where;
            oqlcom.SelectOql = "IntegralForGiftDetailDTO.idintegralForGiftDTO,IntegralForGiftDetailDTO.ID";
            UFTable table = new NewDTOPersister().SearchTable(new IntegralForGiftDetailDTO(), oqlcom);
            if (table != null && table.DataTable.Rows.Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 判断礼品日期是否和兑换时间对应
        /// </summary>
        /// <param name="tempDetailList">明细列表</param>
        /// <param name="voucherdate">日期</param>
        /// <returns>bool</returns>
        public bool VoucherDateIsExistGift(IList<IntegralForGiftDetailDTO> tempDetailList, string voucherdate)
        {
            // Each non-deleted line must have a gift setting whose exchange window contains the
            // date; the first line without one returns false, and an empty list returns true.
            foreach (IntegralForGiftDetailDTO dto in tempDetailList)
            {
                if (dto.Status != DTOStatus.ODeleted)
                {
                    // voucherdate is expected as date-only text; " 00:00:00" is appended and
                    // compared as text against the setting's begin and end dates.
                    string where = " 1=1 AND  '" + EscapeSql(voucherdate) + " 00:00:00'>=exchangebegindate and '" + EscapeSql(voucherdate) +
                        " 00:00:00'<=exchangeenddate " +
                        "\r\n                                            AND idinventory='" + EscapeSql(dto.Idinventory) + "' ";
                    OqlCommand oqlcom = new OqlCommand();
                    oqlcom.WhereOql = where;
                    oqlcom.SelectOql = "id";
                    int count = new NewDTOPersister().SearchTable(new IntegralForGiftSettingDTO(), oqlcom).DataTable.Rows.Count;
                    if (count == 0)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// 判断是否已执行363 无条件弃审。
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public bool IsExecute(IntegralForGiftDTO dto)
        {
            // Two cases count as executed: manual out-stock already at "01", and auto out-stock
            // under an audit process that is both at VoucherState "01" and out-stock "01".
            IEnumService enumService = ServiceFactory.getService<IEnumService>();

            // 非自动发货销售单业务数据
            if (!dto.AutoOutStock
                && dto.OutStockState != null
                && dto.OutStockState.Id == enumService.getEnumValue("VoucherOutStockState", "01").Id)
            {
                // An all-labor voucher without an audit process reaches "01" at save time, so that
                // case still returns false.
                SetIsAllLaborCost(dto);
                // 劳务兑换单审核是执行363
                if (!AuditProcess() && isAllLaborCost)
                {
                    return false;
                }
                return true;
            }

            // 自动发货销售单业务数据
            if (dto.AutoOutStock
                && AuditProcess()
                && dto.VoucherState.Id == enumService.getEnumValue("VoucherState", "01").Id
                && dto.OutStockState.Id == enumService.getEnumValue("VoucherOutStockState", "01").Id)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 判断是否允许修改兑换单。
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public bool CanModify(IntegralForGiftDTO dto)
        {
            bool canModify = true;

            // Only auto out-stock vouchers without an audit process are checked; any exception
            // from the dispatch update validation is caught and turned into false, and every other
            // voucher returns true.
            if (dto.AutoOutStock && !AuditProcess())
            {
                try
                {
                    IReceiveAndDispatch dispatch = ServiceFactory.getService<IOtherDispatch>();
                    dispatch.ExtendValidateUpdate(dto);
                }
                catch
                {
                    canModify = false;
                }
            }
            return canModify;
        }

        /// <summary>
        /// 设置单据是否全是劳务商品
        /// </summary>
        /// <param name="integralForGiftDTO"></param>
        private void SetIsAllLaborCost(IntegralForGiftDTO integralForGiftDTO)
        {
            // Stops at the first non-deleted non-labor line; an empty list or all-labor lines
            // leave the flag as it was.
            foreach (IntegralForGiftDetailDTO integralForGiftDetailDTO in integralForGiftDTO.Details)
            {
                if (!integralForGiftDetailDTO.Inventory.IsLaborCost && integralForGiftDetailDTO.Status != DTOStatus.ODeleted)
                {
                    isAllLaborCost = false;
                    break;
                }
            }
        }

        /// <summary>
        /// 设置是否要自动生成销售出库单。
        /// </summary>
        /// <param name="integralForGiftDTO"></param>
        /// <param name="isAudit"></param>
        private void SetIsAutoGenerateSaleOut(IntegralForGiftDTO integralForGiftDTO, bool isAudit = false)
        {
            // Generation needs AutoOutStock, and either isAudit or no audit process; the labor
            // check runs last and overrides it. Example: AutoOutStock true with an audit process
            // gives false on save and true on audit.
            if (integralForGiftDTO.AutoOutStock)
            {
                if (isAudit || !AuditProcess())
                {
                    isAutoGenerateSaleOut = true;
                }
            }
            if (isAllLaborCost)
            {//全是劳务商品(也在过滤掉劳务商品的方法判断一次)
                isAutoGenerateSaleOut = false;
            }
        }

        private bool AuditProcess()
        {
            // Reads the same AuditProcessTable["ME25"] entry the other methods read inline.
            return BusinessContext.AuditProcessTable["ME25"];;
        }

        private void DeleteMemberIntergral(string Code)
        {
            EnumItem itemType = new EnumItem();
            itemType.Id = "1642";
            // Finds points rows of type "1642" stored under the given voucher code, with the code
            // escaped.
            string where = "integralType='" + "1642" + "' and vouchercode='" + EscapeSql(Code) + "'";

            NewDTOPersister persister = new NewDTOPersister();
            OqlCommand oql = new OqlCommand();
            oql.WhereOql = where;
            oql.SelectOql = "ID,Code,Name,IdMember,Member.{ID,Code,Name,BalanceIntegral,ts},Integral,ts";
            UFTable resultTable = persister.SearchTable(new MemberIntegralDetailsDTO(),
                oql);
            IMember service = ServiceFactory.getService<IMember>();
            IList<MemberIntegralDetailsDTO> memberIntegralDetailsList =
                new List<MemberIntegralDetailsDTO>(
                resultTable.getDTOs(new MemberIntegralDetailsDTO()).Cast<MemberIntegralDetailsDTO>());

            // The member service delete runs only when at least one matching row exists.
            if (resultTable.DataTable.Rows.Count > 0)
            {
                service.DeleteMemberIntergralDetail(itemType, Code);
            }
        }

        /// <summary>
        /// 添加会员积分明细
        /// </summary>
        /// <param name="dto"></param>
        private void AddMemberIntegral(IntegralForGiftDTO dto)
        {
            // Like AddIntegralDetail, but takes dto.Member as given and only records the row, with
            // no DeducteIntegralDetailsDTOs call.
            MemberIntegralDetailsDTO memberIntegralDetailsDTO = new MemberIntegralDetailsDTO();
            memberIntegralDetailsDTO.IntegralType = new EnumItem();
            memberIntegralDetailsDTO.IntegralType.Id = "1642";

            memberIntegralDetailsDTO.Member = dto.Member;
            memberIntegralDetailsDTO.Idmember = dto.Idmember;
            memberIntegralDetailsDTO.Integral = dto.ThisTotalIntegral;
            memberIntegralDetailsDTO.VoucherCode = dto.Code;
            memberIntegralDetailsDTO.CreateDate = dto.VoucherDate;
            memberIntegralDetailsDTO.Maker = dto.Maker;
            memberIntegralDetailsDTO.IntegralChangeReason = "兑换礼品积分";
            memberIntegralDetailsDTO.IdmarketingOrgan = dto.IdmarketingOrgan;

            IMember service = ServiceFactory.getService<IMember>();
            service.AddMemberIntegralDetail(memberIntegralDetailsDTO);
        }

        /// <summary>
        /// 平台：查询分页。
        /// </summary>
        /// <param name="totalCount"></param>
        /// <param name="totalPage"></param>
        /// <param name="whereOql"></param>
        /// <param name="currentPage"></param>
        /// <param name="pageSize"></param>
        /// <param name="selectedFields"></param>
        /// <param name="aggregateFields"></param>
        /// <returns></returns>
        public override UFTable FindDetailPage(out int totalCount, out int totalPage, string whereOql, int currentPage,
                                                       int pageSize, string selectedFields, string aggregateFields)
        {
            // Joins the permission condition to the caller's OQL, renames IntegralForGiftDTO to
            // IntegralForGift in the whole text, and pages over the detail entity.
            string sql = new DataAuthSqlBuilder().GetDataAuthSql("ME", "ME25", "findPage");
            whereOql = CommonFunctionHelper.JoinOql(sql, whereOql).Replace("IntegralForGiftDTO",
                "IntegralForGift");
            return new IntegralForGiftDetail().FindPage(out totalCount, out totalPage, whereOql, currentPage, pageSize,
                                                        selectedFields, aggregateFields);
        }

        /// <summary>
        /// 重写分页查询方法，以便将数据来源结构化
        /// </summary>
        public override UFTable FindPage(out int totalCount, out int totalPage, string whereOql, int currentPage, int pageSize, string selectedFields, string aggregateFields)
        {
            // Same permission join as FindDetailPage, but the OQL is passed to the base pager
            // unchanged.
            string sql = new DataAuthSqlBuilder().GetDataAuthSql("ME", "ME25", "findPage");
            whereOql = CommonFunctionHelper.JoinOql(sql, whereOql);
            return base.FindPage(out totalCount, out totalPage, whereOql, currentPage, pageSize, selectedFields, aggregateFields); ;
        }


        #region 查询接口
        /// <summary>
        /// 积分兑换礼品单
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public VoucherQueryResult Execute(VoucherQueryContext c)
        {
            VoucherQueryResult voucherQueryResult = new VoucherQueryResult();
            // Only "ME25" (case-insensitive) gets SQL; any other code returns an empty result.
            if (c.VoucherTypeCode.Equals("ME25", StringComparison.CurrentCultureIgnoreCase))//积分兑换礼品单
            {
                string selectSql = PRTSqlBuilder.GetVoucherQuerySql("ME_IntegralForGift", "BAPView/Voucher.aspx?mId=ME25&pId=voucherView&sysId=ME", "ME25", c.SearchEntity, null);
                string sql = new DataAuthSqlBuilder().GetDataAuthSql("ME", "ME25", "findPage");
                if (!string.IsNullOrEmpty(sql))
                {
                    // The permission condition is appended when one is configured.
                    selectSql = selectSql + " and " + sql;
                }
                // The busitype, department and clerk joins are changed to "on 1 = 2" and their
                // name columns to NULL, so rows are kept and those columns come back empty. Each
                // replacement needs the builder's exact text, spacing included, or it silently
                // does nothing.
                selectSql = selectSql.Replace("left join AA_BusiType  on ME_IntegralForGift.idbusitype = AA_BusiType.id", "left join AA_BusiType on 1 = 2");
                selectSql = selectSql.Replace("left join AA_Department  on ME_IntegralForGift.iddepartment = AA_Department.id", "left join AA_Department on 1 = 2");
                selectSql = selectSql.Replace("left join AA_Person on ME_IntegralForGift.idclerk = AA_Person.id", "left join AA_Person on 1 = 2");
                selectSql = selectSql.Replace("AA_BusiType.name", "NULL");
                selectSql = selectSql.Replace("AA_Department.name", "NULL");
                selectSql = selectSql.Replace("AA_Person.name", "NULL");
                // Renames the DTO alias to the table name so the permission condition matches the
                // SQL.
                selectSql = selectSql.Replace("IntegralForGiftDTO", "ME_IntegralForGift");
                voucherQueryResult.DataRecordSql = selectSql;
            }
            return voucherQueryResult;
        }
        #endregion

        #region 待办事项
        /// <summary>
        /// 积分兑换礼品单
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public ToBeAuditResult Execute(ToBeAuditQuery c)
        {
            ToBeAuditResult  toBeAuditResult = new ToBeAuditResult();
            if (c.ToBeAuditName.Equals("ME25", StringComparison.CurrentCultureIgnoreCase))
            {
                // Fixed SQL listing ME25 vouchers whose voucherstate is the literal '181', with a
                // link to the voucher view page.
                toBeAuditResult.DataRecordSql = "select ME_IntegralForGift.id as id,(select name from SM_VoucherType where code='ME25' ) AS vouchertypename,\r\n                NULL as busitypename, ME_IntegralForGift.code as code, \r\n                ME_IntegralForGift.voucherdate as voucherdate,NULL as departmentname,\r\n                AA_Partner.name as partnername,ME_IntegralForGift.maker as makername,\r\n                'BAPView/Voucher.aspx?mId=ME25&pId=voucherView&sysId=ME' AS requesturl,\r\n                 'ME25'  AS busicode\r\n                from ME_IntegralForGift\r\n                left join AA_Partner  on ME_IntegralForGift.idpartner = AA_Partner.id where ME_IntegralForGift.voucherstate ='181'";
                string str = new DataAuthSqlBuilder().GetDataAuthSql("ME", "ME25", "findPage");
                // The permission condition uses the DTO alias, so it is renamed to the table
                // before being appended.
                str = str.Replace("IntegralForGiftDTO", "ME_IntegralForGift");
                if (!string.IsNullOrEmpty(str))
                {
                    toBeAuditResult.DataRecordSql = toBeAuditResult.DataRecordSql + " and " + str;

                }
            }
            return toBeAuditResult;
        }
        #endregion

        /// <summary>
        ///通过兑换表ID获得会员短信，邮件、消息信息
        /// </summary>
        /// <param name="whereSql"></param>
        /// <returns></returns>
        public UFTable getMemberInfo(string[] whereSql)
        {
            string where = string.Empty;
            string sql = string.Empty;

            // An empty array adds no filter, and every voucher joined to its member is returned.
            if (whereSql.Length != 0)
            {
                where += " AND A.ID in ({0}) ";
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < whereSql.Length; i++)
                {
                    // Keeps the text between the first and last single quote and writes it back
                    // into the caller's array. Example: "ID='abc'" becomes abc and then 'abc'. An
                    // entry with no quote makes Substring throw ArgumentOutOfRangeException.
                    whereSql[i] = whereSql[i].Substring(whereSql[i].IndexOf('\'') + 1, whereSql[i].LastIndexOf('\'') - whereSql[i].IndexOf('\'') - 1);
                    sb.Append("'" + EscapeSql(whereSql[i]) + "',");
                }
                string whereSql1 = sb.ToString();
                // Drops the trailing comma left by the loop.
                whereSql1 = whereSql1.Substring(0, whereSql1.Length - 1);
                where = string.Format(where, whereSql1);
            }

            // Returns id, phone and mail per voucher's member, with an empty message column.
            sql = @" select A.id as id,B.mobilephone as phone,B.email as mail,'' as message 
                     from ME_IntegralForGift A,AA_DR_Member B 
                     where A.idmember=B.id ";
            sql += where;
            return DBSessionFactory.getDBSession().findTable(sql);
        }

        /// <summary>
        ///获得符合用卡积分兑换礼品日期条件的会员资料
        /// </summary>
        /// <param name="cardcode"></param>
        /// <param name="voucherdate"></param>
        /// <returns></returns>
        public MemberDTO GetMemberByCard(string cardcode, string voucherdate)
        {
            DBSession session = DBSessionFactory.getDBSession();
            MemberDTO memberDTO = new MemberDTO();
            // Matches a member by card code whose state is the same literal CheckUpdate requires
            // and whose effective and expiration dates enclose voucherdate. A null expiration
            // counts as open-ended, and CONVERT style 120 expects yyyy-mm-dd hh:mi:ss text.
            string sql = @"Select id ,code,cardcode,name,balanceintegral from AA_DR_Member MemberDTO where MemberDTO.memberstate=1636 "
  + " and MemberDTO.effectivedate<=CONVERT(DateTime, N'" + EscapeSql(voucherdate) + "',120) and (CONVERT(DateTime, N'" + EscapeSql(voucherdate) + "',120)<=MemberDTO.expirationdate or MemberDTO.expirationdate is null ) and cardcode='" + EscapeSql(cardcode) + "'";
            UFTable table = session.findTable(sql);
            if (table.DataTable.Rows.Count > 0)
            {
                // Only the first matching row is returned; no match returns null.
                memberDTO = table.getDTO(memberDTO, 0) as MemberDTO;
                return memberDTO;
            }
            return null;

        }

        /// <summary>
        /// Runs the caller's SQL text unchanged and closes the session before returning the table.
        /// </summary>
        public UFTable GetUFTable(string sql)
        {
            DBSession dbSession = DBSessionFactory.getDBSession();
            UFTable table = dbSession.findTable(sql);
            dbSession.close();
            return table;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSql(object value)
        {
            // Doubles single quotes so a value stays inside a quoted literal. Example: O'Neil
            // becomes O''Neil. Null stays null, which string concatenation turns into empty text.
            return value == null ? null : value.ToString().Replace("'", "''");
        }


    }
}
