/*
 * Saves, deletes, audits, copies and imports a piece-wage settlement voucher: a header holding
 * detail rows, each of which holds data-detail rows. Create and Update first fill data details
 * from their parent detail, then run the date, approval-state and person/department permission
 * checks before handing off to the base class; concurrency exceptions from the base come back as a
 * BusinessException. ImportVoucher must call SetVoucherSysInfo first, because that call sets
 * VoucherTypeCode, which CheckWFConditionPass later reads. Each imported voucher is then
 * validated, its imported rows are grouped into details, and it is created and submitted to
 * workflow, with failures collected per import code. Query text is built by concatenation, with
 * single quotes doubled by EscapeSqlValue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Interface;
using Ufida.T.PBC.BE;
using Ufida.T.PBC.BP;
using Ufida.T.PBC.DTO;
using Ufida.T.SCM.Base;
using Ufida.T.SM.VoucherSetting.DTO;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.WL.BE;
using Ufida.T.WL.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.SystemObject;
using Ufida.T.PBC.Interface;
using Ufida.T.EAP.WF.Interface;
using Ufida.T.EAP.WF.DTO;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.BAP.Base;
using Ufida.T.UA.WL;
using Ufida.T.EAP.Voucher.Interface;
using Ufida.T.WL.Interface;

namespace Ufida.T.WL.BP
{
    /// <summary>
    /// 外协特殊工资结算单业务处理
    /// </summary>
    public class OtherSpecialWageSettleVoucherBP : PBCVoucherBPBase<OtherSpecialWageSettleVoucher, LogisticsPieceWageSettleVoucherDTO, LogisticsPieceWageSettleVoucherDetailDTO, LogisticsPieceWageSettleVoucherDataDetailDTO>
    {
        /// <summary>
        /// Current-user service; GetDTOByDataDetails copies the user's marketing organ onto each
        /// imported voucher.
        /// </summary>
        Ufida.T.EAP.Privilege.Interface.IUserService currentUserService = ServiceFactory.getService<Ufida.T.EAP.Privilege.Interface.IUserService>();
        /// <summary>
        /// Used by Copy to obtain a fresh automatic voucher code.
        /// </summary>
        IVoucherTypeService voucherTypeService = ServiceFactory.getService<IVoucherTypeService>();
        /// <summary>
        /// Called after a successful Audit and Unaudit, with the voucher cast to PieceWageSettleDTO
        /// and the BE module.
        /// </summary>
        private IPBCCommon pbcCommonService = ServiceFactory.getService<IPBCCommon>();
        /// <summary>
        /// Resolves enum items by enum name plus item code or item name, for Copy and the import
        /// checks.
        /// </summary>
        private Ufida.T.EAP.Interface.IEnumService enumService = ServiceFactory.getService<Ufida.T.EAP.Interface.IEnumService>();
        #region 外协计件工资结算单
        /// <summary>
        /// Assigned a new session from the factory each time CheckUpdate or CheckDelete reads the
        /// stored auditor; no other method reads it.
        /// </summary>
        private DBSession dBSession;

        /// <summary>
        /// Reports no blocking settle voucher for any ID: the tips are always empty and the result
        /// is always true.
        /// </summary>
        public override bool CheckExistWagesSettleVoucher(string ID, out string Tips)
        {
            Tips = string.Empty;
            return true;
        }
        /// <summary>
        /// Stays unset until SetVoucherSysInfo copies it from the import parameters;
        /// CheckWFConditionPass uses it as the workflow business code.
        /// </summary>
        protected string VoucherTypeCode { get; set; }
        /// <summary>
        /// Taken from the "voucherInfo" import parameter; its Name is used to look up
        /// OrigVoucherInfo.
        /// </summary>
        protected VoucherInfo voucherInfo { get; set; }
        protected VoucherInfo OrigVoucherInfo { get; set; }
        #region 光标自定义

        /// <summary>
        /// 源单带回
        /// </summary>
        /// <param name="previousDTO">单据DTO</param>
        /// <param name="sourceVoucherType">源单类型</param>
        /// <param name="sourceDetailIds">源单detailids</param>
        /// <param name="parameters"></param>
        /// <returns></returns>

        public LogisticsPieceWageSettleVoucherDTO ConvertFromSourceVoucherDetailIds(LogisticsPieceWageSettleVoucherDTO previousDTO
            , VoucherTypeDTO sourceVoucherType
            , IList<object> sourceDetailIds
            , Dictionary<string, object> parameters)
        {
            // 生成动态光标对象
            IOtherSpecialWageSettleVoucherConvertCompiler convertCompiler = UA.WL.OtherSpecialWageSettleVoucher.Convert.OtherSpecialWageSettleVoucherConvertFactory.GetInstance(sourceVoucherType);
            // The factory picks a converter by source voucher type, and that converter builds the
            // returned DTO on its own.
            return convertCompiler.ConvertFromSourceVoucherDetailIds(
                previousDTO, sourceVoucherType, sourceDetailIds, parameters);
        }
        #endregion
        #region 单据操作
        /// <summary>
        /// For every detail that is not deleted, each data detail that is not deleted gets the
        /// parent's person, department and piece-wage date, overwriting its own values. Data
        /// details under a deleted detail are left alone.
        /// </summary>
        private void SetDefaultValueForSave(LogisticsPieceWageSettleVoucherDTO dto)
        {
            // Only a null data source is filled, so a value sent by the caller is kept.
            if (dto.DataSource == null)
                dto.DataSource = SCMEnum.GetEnumValue("DataSource", "17");
            //给来源赋默认值
            foreach (LogisticsPieceWageSettleVoucherDetailDTO detaildto in dto.Details)
            {
                // Deleted details are skipped together with all of their data details.
                if (detaildto.Status == DTOStatus.Delete) continue;
                foreach (LogisticsPieceWageSettleVoucherDataDetailDTO datadetaildto in detaildto.DataDetails)
                {
                    if (datadetaildto.Status != DTOStatus.Delete)
                    {
                        //排除删除的情况
                        if (datadetaildto.DataFrom == null) datadetaildto.DataFrom = SCMEnum.GetEnumValue("WL_DataFrom", "02");//默认值为手工
                        // Copying from the parent keeps every data detail consistent with the
                        // detail's grouping key (date, person, department) used on import.
                        datadetaildto.IdPerson = detaildto.IdPerson;
                        datadetaildto.Person = detaildto.Person;
                        datadetaildto.IdDepartment = detaildto.IdDepartment;
                        datadetaildto.Department = detaildto.Department;
                        datadetaildto.PieceWageDate = detaildto.PieceWageDate;
                    }
                }
            }
        }
        #endregion
        #region CRUD
        /// <summary>
        /// Sets the BE's voucher type code, syncs reference properties and fills defaults before
        /// CheckCreate, so the checks see the completed DTO. insertDto is the same object as dto,
        /// so these changes land on dto itself.
        /// </summary>
        public override void Create(LogisticsPieceWageSettleVoucherDTO dto)
        {
            if (dto == null)
                throw new System.ArgumentNullException();

            var insertDto = dto;
            insertDto.VoucherTypeCode = Be.VoucherTypeCode;
            insertDto.SetFieldValue("SyncVoucherReferenceProperty", false);
            Be.SyncReferenceInstance.SyncReferenceProperty(insertDto);
            SetDefaultValueForSave(dto);
            CheckCreate(dto);
            base.Create(dto);
        }

        /// <summary>
        /// Defaults come before CheckUpdate because its permission checks read person and
        /// department IDs from the details. Any IntercurrentException from the base update is
        /// replaced by the same business error code that Audit and Unaudit use.
        /// </summary>
        public override void Update(LogisticsPieceWageSettleVoucherDTO dto)
        {
            SetDefaultValueForSave(dto);
            CheckUpdate(dto);
            try
            {
                base.Update(dto);
            }
            catch (IntercurrentException ex)
            {
                throw new BusinessException("WL_UA_00001");
            }
        }

        /// <summary>
        /// References are synced before CheckDelete, which reads the stored auditor and workflow
        /// state by dto.ID.
        /// </summary>
        public override void Delete(LogisticsPieceWageSettleVoucherDTO dto)
        {
            var deleteDto = dto;
            deleteDto.Ts = dto.Ts;
            deleteDto.SetFieldValue("SyncVoucherReferenceProperty", false);
            Be.SyncReferenceInstance.SyncReferenceProperty(deleteDto);
            CheckDelete(deleteDto);

            base.Delete(dto);
        }

        /// <summary>
        /// Runs no checks of its own before the base audit. The follow-up call happens only when
        /// the audit succeeds, and the cast needs dto to be a PieceWageSettleDTO at run time,
        /// otherwise InvalidCastException.
        /// </summary>
        public override void Audit(LogisticsPieceWageSettleVoucherDTO dto)
        {
            var auditDto = dto;
            auditDto.Ts = dto.Ts;
            try
            {
                base.Audit(auditDto);
            }
            catch (IntercurrentException ex)
            {
                throw new BusinessException("WL_UA_00001");
            }

            pbcCommonService.UpdataGatherTogether((PieceWageSettleDTO)dto, base.Be.Module);
        }

        /// <summary>
        /// CheckUnaudit runs first. The timestamp is then reloaded from storage by ID, so the base
        /// unaudit compares against the stored Ts instead of the one the client sent.
        /// </summary>
        public override void Unaudit(LogisticsPieceWageSettleVoucherDTO dto)
        {
            CheckUnaudit(dto);
            var unauditdto = dto;
            unauditdto.Ts = dto.Ts;
            try
            {
                OqlCommand oqlCmd = new OqlCommand();
                oqlCmd.SelectOql = "Ts";
                // The ID is quoted with any single quote doubled, for example O'1 becomes O''1.
                oqlCmd.WhereOql = "LogisticsPieceWageSettleVoucherDTO.ID='" + EscapeSqlValue(unauditdto.ID) + "'";
                NewDTOPersister mp = new NewDTOPersister();
                IList rtimeDatasTs = (IList)mp.Search(new LogisticsPieceWageSettleVoucherDTO(), oqlCmd);
                // The reloaded Ts is used only when exactly one row matches; otherwise the
                // client's Ts is kept.
                if (rtimeDatasTs.Count == 1)
                {
                    unauditdto.Ts = ((LogisticsPieceWageSettleVoucherDTO)rtimeDatasTs[0]).Ts;
                }

                base.Unaudit(unauditdto);
            }
            catch (IntercurrentException ex)
            {
                throw new BusinessException("WL_UA_00001");
            }
            // As in Audit, this refresh runs only when the base call did not throw.
            pbcCommonService.UpdataGatherTogether((PieceWageSettleDTO)dto, base.Be.Module);
        }

        /// <summary>
        /// Returns a base copy that has a new code, has no ID, reviser, print count or
        /// carry-forward flags, and has the give-out state reset. Disabled references are dropped
        /// at every level, and details and data details are renumbered from 0000.
        /// </summary>
        public override LogisticsPieceWageSettleVoucherDTO Copy(LogisticsPieceWageSettleVoucherDTO dto)
        {
            if (dto == null)
                throw new System.ArgumentNullException();
            var newdto = base.Copy(dto);
            // 单据编号
            newdto.Code = voucherTypeService.GetNewAutoCode(Be.VoucherTypeCode, dto);
            //默认未给料
            var eenum = enumService.getEnumValue("PW_IsGiveOut", "01");
            newdto.IsGiveOut = eenum;
            //默认未给料信息 时间-
            newdto.GiveOutDate = DateTime.MinValue;
            //默认未给料信息 操作人
            newdto.GiveOuter = string.Empty;
            //默认未给料信息 操作人Id
            newdto.GiveOuterId = DateTime.MinValue;
            newdto.ReviserId = null;//复制后清空修改人Id
            newdto.ID = null;
            newdto.IsModifiedCode = false;
            newdto.IsCarriedForwardIn = false;
            newdto.IsCarriedForwardOut = false;
            newdto.IsReCaculate = false;
            newdto.PrintCount = 0;
            // A piece type whose enum item has CustomUse set is dropped; import rejects such a
            // piece type outright in CheckPieceType.
            if (newdto.PieceType != null && !string.IsNullOrEmpty(newdto.PieceType.Id))
            {
                if (enumService.getEnumItem(newdto.PieceType.Id).CustomUse)
                {
                    newdto.PieceType = null;
                }
            }
            ClearDisabledField(newdto);
            //业务主键删除
            for (int p = 0; p < newdto.Details.Count(); p++)
            {
                // Codes follow position: index 0 gives "0000" and index 12 gives "0012". PadLeft
                // never truncates, so index 12345 stays "12345".
                LogisticsPieceWageSettleVoucherDetailDTO detaildto = newdto.Details[p];
                detaildto.Status = DTOStatus.New;
                detaildto.Code = p.ToString().PadLeft(4, '0');
                // Clearing the wages settle link matters because CheckUnaudit refuses any detail
                // whose WagesSettleVoucherId is set and not "0".
                detaildto.WagesSettleVoucherCode = null;
                detaildto.WagesSettleVoucherId = null;
                ClearDisabledField(detaildto);
                // A detail without a person loses all of its data details and its quantity and
                // amount totals.
                if (detaildto.IdPerson == null)
                {
                    //1.清空分录
                    detaildto.DataDetails.Clear();
                    detaildto.PieceQuantity = null;
                    detaildto.Amount = null;

                }
                else
                {
                    // Each data detail is detached from its source vouchers and marked New, so it
                    // is saved as a fresh row.
                    for (int i = 0; i < detaildto.DataDetails.Count(); i++)
                    {
                        LogisticsPieceWageSettleVoucherDataDetailDTO datadetaildto = detaildto.DataDetails[i];
                        datadetaildto.Code = i.ToString().PadLeft(4, '0');
                        datadetaildto.SourceVoucherType = null;
                        datadetaildto.IdSourceVoucherType = null;
                        datadetaildto.SourceVoucherId = null;
                        datadetaildto.SourceVoucherCode = null;
                        datadetaildto.SourceVoucherTs = null;
                        datadetaildto.SourceVoucherDetailId = null;
                        datadetaildto.SourceVoucherDetailTs = null;
                        datadetaildto.SourceVoucherBusinessType = null;
                        datadetaildto.SourceVoucherDate = DateTime.MinValue;

                        datadetaildto.Status = DTOStatus.New;
                        datadetaildto.SaleDeliveryVoucherCode = null;
                        datadetaildto.SaleOrderVoucherCode = null;
                        datadetaildto.WagesSettleVoucherCode = null;
                        datadetaildto.WagesSettleVoucherId = null;
                        ClearDisabledField(datadetaildto);
                        // A data detail with no inventory also loses its specification and unit.
                        if (datadetaildto.IdInventory == null)
                        {
                            datadetaildto.Specification = null;
                            datadetaildto.Unit = null;
                            datadetaildto.IdUnit = null;
                        }

                    }
                }
            }
            return newdto;
        }
        /// <summary>
        /// Reads the "voucherInfo" and "voucherTypeCode" entries; the dictionary indexer throws if
        /// either key is missing. IsAutoNewCode and IsNewInsert are read from the first DTO only
        /// and apply to all of them, and their values must be non-null booleans for the unboxing
        /// casts.
        /// </summary>
        protected void SetVoucherSysInfo(IList<Ufida.T.EAP.Domains.DTO> dtos, Dictionary<string, object> param)
        {
            var voucherTypeService = ServiceFactory.getService<IVoucherTypeService>();
            //单据信息
            var voucherService = ServiceFactory.getService<IVoucherService>();
            voucherInfo = param["voucherInfo"] as VoucherInfo;
            VoucherTypeCode = param["voucherTypeCode"].ToString();
            OrigVoucherInfo = voucherService.getVoucherInfo(voucherInfo.Name);
            bool IsEncoding = voucherTypeService.IsAutoEncoding(VoucherTypeCode);
            bool IsAutoNewCode = (bool)dtos[0].GetFieldValue("IsAutoNewCode");
            bool IsNewInsert = (bool)dtos[0].GetFieldValue("IsNewInsert");//导入传非新增只生成单号
            foreach (LogisticsPieceWageSettleVoucherDTO dto in dtos)
            {
                // With auto encoding on and IsAutoNewCode true, the code from the import is
                // cleared. Otherwise a DTO that is not a new insert is flagged as having a
                // modified code, and a new insert keeps its code without that flag.
                if (IsEncoding && IsAutoNewCode)
                {
                    dto.Code = null;
                }
                else if (IsNewInsert == false)
                {
                    dto.SetFieldValue("IsModifiedCode", true);
                }
                //默认折扣率（保障 物料不启用暂估的情况下 相关表格不能编辑 折扣率值为null 导致下推过去 保存会报错的问题）
                dto.SetFieldValue("DiscountRate", 1);
                // Maker is always the current user, whatever the imported value was.
                dto.Maker = SCMSystem.GetUserName();
                dto.MakerId = SCMSystem.GetUserID();
            }
        }
        /// <summary>
        /// Returns import code → exception list for failed vouchers only, so an empty dictionary
        /// means no failures or no input. Header or row validation errors skip creation entirely.
        /// Errors from creation or workflow are recorded the same way, but a voucher that Create
        /// saved stays saved. When two failing vouchers share an import code, only the first one's
        /// errors are kept.
        /// </summary>
        public override Dictionary<string, object> ImportVoucher(IList dtos, Dictionary<string, object> param)
        {
            //设置系统信息
            var service = ServiceFactory.getService<IVoucherService>();
            Dictionary<string, object> result = new Dictionary<string, object>();
            if (dtos == null || dtos.Count == 0)
                return result;
            SetVoucherSysInfo(dtos as IList<Ufida.T.EAP.Domains.DTO>, param);//设置单据信息
            List<LogisticsPieceWageSettleVoucherDTO> listDto = new List<LogisticsPieceWageSettleVoucherDTO>();
            // Items that are not voucher DTOs are left out of the import loop.
            foreach (var item in dtos)
            {
                if (item as LogisticsPieceWageSettleVoucherDTO != null)
                {
                    listDto.Add(item as LogisticsPieceWageSettleVoucherDTO);
                }
            }
            foreach (LogisticsPieceWageSettleVoucherDTO item in listDto)
            {
                // The key is read outside any try block, so a null ImportVoucherCode throws out of
                // ImportVoucher and stops the remaining vouchers.
                string Key = item.GetDynamicFieldValue("ImportVoucherCode").ToString();
                IList<Exception> errorList = new List<Exception>();
                try
                {
                    // Row errors are added to errorList inside the call, while header errors are
                    // thrown and caught here; either way the voucher is not created.
                    CheckInputImportAndSyncDtoInfo(item, errorList);//校验导入表头
                }
                catch (Exception ex)
                {
                    errorList.Add(ex);
                }
                if (errorList.Count > 0)//如果表头校验不通过，则直接加入错误消
                {
                    if (!result.ContainsKey(Key))
                    {
                        result.Add(item.GetDynamicFieldValue("ImportVoucherCode").ToString(), errorList);
                    }
                    continue;
                }
                try
                {
                    //把数据存储详情的导入数据转为主档详情数据，并进行合计
                    GetDTOByDataDetails(item, item.ImportDataDetails);
                    SyncDtoProperty(item);
                    // Create runs the save defaults and CheckCreate. Workflow submission is tried
                    // only after the voucher has been created.
                    Create(item);
                    // A failed workflow submission comes back as a message and is added to
                    // errorList; the voucher stays saved and is reported as failed.
                    var message = CheckWFConditionPass(item);
                    if (!string.IsNullOrEmpty(message))
                        errorList.Add(new Exception(message));
                }
                catch (Exception ex)
                {
                    errorList.Add(ex);
                }
                // At this point errorList can only hold creation or workflow errors, because
                // validation failures already ended the iteration.
                if (errorList.Count > 0)
                {
                    if (!result.ContainsKey(Key))
                    {
                        result.Add(item.GetDynamicFieldValue("ImportVoucherCode").ToString(), errorList);
                    }
                    continue;
                }

            }
            return result;
        }
        /// <summary>
        /// 生成导入的主档详情
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public LogisticsPieceWageSettleVoucherDTO GetDTOByDataDetails(LogisticsPieceWageSettleVoucherDTO dto, IList<LogisticsPieceWageSettleVoucherDataDetailDTO> dataDetails)
        {
            EnumItem e = enumService.GetEnumItembyCode("PriceWageType", "01");
            var detailGroup = dataDetails.GroupBy(sondetail => new { sondetail.PieceWageDate, PersonID = sondetail.IdPerson, DepartmentID = sondetail.IdDepartment });
            LogisticsPieceWageSettleVoucherDetailDTO detailDto = null;
            Ufida.T.EAP.Privilege.DTO.UserDTO userDto ;
            foreach (var detailGroupKey in detailGroup)
            {
                // The lookup is skipped only while Details is empty, which happens on the first
                // group when the import brought no details. detailDto is then still null from its
                // declaration, so a new detail is created.
                if (dto.Details.Count > 0)
                    detailDto = dto.Details.FirstOrDefault(detail => { return detail.PieceWageDate.ToString() == detailGroupKey.Key.PieceWageDate.ToString() && detail.IdPerson.ToString() == detailGroupKey.Key.PersonID.ToString() && detail.IdDepartment.ToString() == detailGroupKey.Key.DepartmentID.ToString(); });
                if (detailDto != null)
                {
                    detailGroupKey.ToList().ForEach(d => detailDto.DataDetails.Add(d));
                    // These running sums are overwritten below, where every detail's Amount is
                    // recomputed from all its data details; PieceQuantity keeps the running value.
                    detailDto.Amount = detailDto.Amount + detailGroupKey.Sum(g => g.Amount);
                    detailDto.PieceQuantity = detailDto.PieceQuantity + detailGroupKey.Sum(g => g.PieceQuantity);
                }
                else
                {
                    detailDto = new LogisticsPieceWageSettleVoucherDetailDTO();
                    detailDto.Status = DTOStatus.New;
                    detailDto.PieceWageDate = detailGroupKey.Key.PieceWageDate;
                    detailDto.IdPerson = detailGroupKey.Key.PersonID;
                    detailDto.IdDepartment = detailGroupKey.Key.DepartmentID;
                    detailDto.PieceQuantity = detailGroupKey.Sum(g => g.PieceQuantity);
                    detailDto.Amount = detailGroupKey.Sum(g => g.Amount);
                    // New details take the PriceWageType enum item with code "01".
                    detailDto.PriceWageType = e;
                    // A new detail owns a fresh list of its group's rows, which is independent of
                    // ImportDataDetails.
                    detailDto.DataDetails = detailGroupKey.ToList();
                    dto.Details.Add(detailDto);
                }
            }
            dto.Status = DTOStatus.New;
            dto.VoucherTypeCode = GetVoucherTypeCode();
            // Year and month come from the first six characters of the period code, which
            // CheckWagesPeriod has already resolved to an enum item; a code like "202403" gives
            // 2024 and 3. A shorter or non-numeric code throws.
            dto.WagesYear = Int32.Parse(dto.WagesPeriodNew.Code.Substring(0, 4));
            dto.WagesMonth = Int32.Parse(dto.WagesPeriodNew.Code.Substring(4, 2));
            dto.Reviser = "";
            dto.Auditor = "";
            dto.IsGiveOut = enumService.GetEnumItembyCode("PW_IsGiveOut", "01");
            dto.GiveOuter = "";
            // Each detail's amount becomes the sum over its data details. This includes details
            // that existed before the import, so their amounts are rebuilt from their rows.
            dto.Details.ForEach(t =>
            {
                t.Amount = t.DataDetails.Sum(s => s.Amount);
            });
            dto.WageTotal = dto.Details.Sum(t => t.Amount);

            // The marketing organ is set only when both the current user and that user's organ are
            // non-null; otherwise the header keeps its value.
            userDto = currentUserService.GetCurrentUser();
            if (userDto != null)
            {
                MarketingOrganDTO marketingOrgan=userDto.MarketingOrganDTO;
            
                if (marketingOrgan != null)
                {
                    dto.IdMarketingOrgan = marketingOrgan.ID;
                    dto.MarketingOrgan = marketingOrgan;
                }
            }
            ReSetCode(dto);
            return dto;
        }
        /// <summary>
        /// Numbers details 0000, 0001, … and restarts each detail's data details at 0000, so the
        /// detail at index 2 with three rows gets 0002 and rows 0000–0002.
        /// </summary>
        private void ReSetCode(LogisticsPieceWageSettleVoucherDTO dto)
        {
            for (int i = 0; i < dto.Details.Count; i++)
            {
                dto.Details[i].Code = i.ToString().PadLeft(4, '0');
                for (int j = 0; j < dto.Details[i].DataDetails.Count; j++)
                {
                    dto.Details[i].DataDetails[j].Code = j.ToString().PadLeft(4, '0');
                }
            }
        }
        /// <summary>
        /// 启用审批流时提交审批
        /// </summary>
        /// <returns></returns>
        protected string CheckWFConditionPass(LogisticsPieceWageSettleVoucherDTO dto)
        {
            string Message = string.Empty;
            var wfService = ServiceFactory.getService<IWFAuditService>();
            var inputWFParam = new WFParameter();
            var isWFEnable = wfService.IsEnableWF(VoucherTypeCode);
            inputWFParam.BizCode = VoucherTypeCode;
            if (isWFEnable)
            {
                inputWFParam.Action = WFAuditAction.SUBMIT;
                inputWFParam.ClientFlag = 1;
                inputWFParam.Entity = dto;
                inputWFParam.AutoLock = true;
                try
                {
                    wfService.WFSubmit(inputWFParam);
                }
                catch (Exception ex)
                {
                    Message = WLOperateHelper.GetGlobalResourceDesc("WL_Voucher_00027"); ;
                }
            }
            return Message;
        }
        /// <summary>
        /// 导入前的条件校验
        /// </summary>
        /// <param name="dto"></param>
        protected void CheckInputImportAndSyncDtoInfo(LogisticsPieceWageSettleVoucherDTO dto, IList<Exception> erroList)
        {
            CheckVoucherDate(dto);
            CheckVoucherCode(dto);//检验单据编码
            CheckWagesPeriod(dto);//核算期间
            CheckPieceType(dto);//计件类型（字典值）
            for (int i = 0; i < dto.ImportDataDetails.Count; i++)
            {
                try
                {
                    var datadto = dto.ImportDataDetails[i];
                    {
                        CheckBusinessType(datadto, i + 1);//业务类型
                        CheckPerson(datadto, i + 1);//员工
                        CheckCustomer(datadto, i + 1);//客户（加外协客户）
                        CheckInventory(datadto, i + 1);//物料
                    }
                }
                catch (Exception ex)
                {
                    erroList.Add(ex);
                }
            }
        }
        /// <summary>
        /// 检查核算期间
        /// </summary>
        /// <param name="dto"></param>
        protected void CheckWagesPeriod(LogisticsPieceWageSettleVoucherDTO dto)
        {
            // The imported period is replaced by the WA_WagePeriod enum item that has the same
            // name, and GetDTOByDataDetails later parses that item's code.
            if (dto.WagesPeriodNew == null)
            {
                throw new BusinessException("WL_Voucher_00046");
            }
            dto.WagesPeriodNew = enumService.getEnumItembyEnumNameItemName("WA_WagePeriod", dto.WagesPeriodNew.Name);
            // Only the period ID is passed here, with an empty date; the voucher date check passes
            // the date with an empty ID instead.
            if (IsNeedAddNewYearPeriod("", dto.WagesPeriodNew.Id))
            {
                throw new BusinessException("WL_Voucher_00032");
            }
        }
        /// <summary>
        /// 检查单据编码
        /// </summary>
        /// <param name="dto"></param>
        protected void CheckVoucherCode(LogisticsPieceWageSettleVoucherDTO dto)
        {
            // Checks the imported code with an empty second argument and rejects it when the check
            // reports that the code exists.
            if (AdjustVoucherCodeIsExists(dto.Code,""))
                throw new BusinessException("WL_Voucher_00031");
        }
        /// <summary>
        /// 检查核算日期
        /// </summary>
        /// <param name="dto"></param>
        protected void CheckVoucherDate(LogisticsPieceWageSettleVoucherDTO dto)
        {
            // The date is passed in the current culture's short date format.
            if (IsNeedAddNewYearPeriod(dto.VoucherDate.ToShortDateString(), ""))
            {
                throw new BusinessException("WL_Voucher_00033");
            }
        }
        /// <summary>
        /// 员工
        /// </summary>
        /// <param name="dto"></param>
        protected void CheckPerson(LogisticsPieceWageSettleVoucherDataDetailDTO Detaildto, int iRow)
        {
            // A person with no code is rejected before any lookup.
            if (Detaildto.Person == null || Detaildto.Person != null && string.IsNullOrEmpty(Detaildto.Person.Code))
                throw new BusinessException("WL_Voucher_00034", iRow.ToString());

            // Only persons that are not disabled are searched; the first match is used.
            var plist = ServiceFactory.getService<IPersonService>().FindList("  PersonDTO.Code ='" + EscapeSqlValue(Detaildto.Person.Code) + "' and disabled=0 ");
            if (plist.Count == 0)
                throw new BusinessException("WL_Voucher_00035", iRow.ToString());
            var person = plist[0] as PersonDTO;
            if (person == null || (person != null && person.Disabled))
                throw new BusinessException("WL_Voucher_00035", iRow.ToString());
            // The row's department is taken from the person's own department, replacing anything
            // imported for it.
            Detaildto.IdPerson = person.ID;
            Detaildto.IdDepartment = person.Iddepartment;
        }
        /// <summary>
        /// 业务类型
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="iRow"></param>
        /// <exception cref="BusinessException"></exception>
        protected void CheckBusinessType(LogisticsPieceWageSettleVoucherDataDetailDTO Detaildto, int iRow)
        {

            if (Detaildto.BusinessType == null)
            {
                throw new BusinessException("WL_Voucher_00048", iRow.ToString());
            }
            // The business type is resolved by name, and items marked CustomUse are rejected with
            // the same error as a missing item.
            var businesstype = enumService.getEnumItembyEnumNameItemName("WL_BusinessType", Detaildto.BusinessType.Name);
            if (businesstype == null)
                throw new BusinessException("WL_Voucher_00049", iRow.ToString());
            if (businesstype == null || (businesstype != null && businesstype.CustomUse))
                throw new BusinessException("WL_Voucher_00049", iRow.ToString());
            Detaildto.BusinessType = businesstype;
        }
        /// <summary>
        /// 客户
        /// </summary>
        /// <param name="dto"></param>
        protected void CheckCustomer(LogisticsPieceWageSettleVoucherDataDetailDTO Detaildto, int iRow)
        {
            // The customer is optional; when a customer object is present, it must match a
            // customer that is not disabled. A null code becomes an empty string in the query.
            if (Detaildto.Customer != null)
            {
                var list = ServiceFactory.getService<IPartnerService>().FindList("ID,ReceiveMode,CustomerLabourPriceType,iddistrict,Disabled ", " code ='" + EscapeSqlValue(Detaildto.Customer.Code) + "' and disabled=0 ");
                if (list.Count == 0)
                    throw new BusinessException("WL_Voucher_00037", iRow.ToString());
                var customer = list[0] as PartnerDTO;
                if (customer == null || (customer != null && customer.Disabled))
                    throw new BusinessException("WL_Voucher_00037", iRow.ToString());
                Detaildto.IdCustomer = customer.ID;
                Detaildto.IdDistrict = customer.Iddistrict;
            }
        }
        /// <summary>
        /// 物料 
        /// </summary>
        /// <param name="dto"></param>
        protected void CheckInventory(LogisticsPieceWageSettleVoucherDataDetailDTO Detaildto, int iRow)
        {
            // The inventory is checked only when it has a non-empty code; it must be flagged
            // IsUseSettlePieceWage and must not be disabled.
            if (Detaildto.Inventory != null)
            {
                if (Detaildto.Inventory != null && !string.IsNullOrEmpty(Detaildto.Inventory.Code))
                {
                    var inventoryList = ServiceFactory.getService<IInventoryService>().FindList("ID,isSingleUnit,idunit,idunitgroup,Disabled,Specification", " code ='" + EscapeSqlValue(Detaildto.Inventory.Code) + "' and IsUseSettlePieceWage=1 and disabled=0");
                    if (inventoryList.Count == 0)
                        throw new BusinessException("WL_Voucher_00039", iRow.ToString());
                    var inventory = inventoryList[0] as InventoryDTO;
                    if (inventory == null || (inventory != null && inventory.Disabled))
                        throw new BusinessException("WL_Voucher_00039", iRow.ToString());
                    // The row takes its ID, specification and unit from the resolved inventory.
                    Detaildto.IdInventory = inventory.ID;
                    Detaildto.Specification = inventory.Specification;
                    Detaildto.IdUnit = inventory.Idunit;
                }
            }
        }
        /// <summary>
        /// 计件类型
        /// </summary>
        /// <param name="dto"></param>
        protected void CheckPieceType(LogisticsPieceWageSettleVoucherDTO dto)
        {
            // The piece type must be named, must resolve to a WL_PieceType item and must not be
            // CustomUse; Copy drops CustomUse piece types in the same way.
            if (dto.PieceType == null)
            {
                throw new BusinessException("WL_Voucher_00047");
            }
            var enumitem = enumService.getEnumItembyEnumNameItemName("WL_PieceType", dto.PieceType.Name);
            if (enumitem == null)
            {
                throw new BusinessException("WL_Voucher_00028");
            }
            if (enumitem.CustomUse)
            {
                throw new BusinessException("WL_Voucher_00029", dto.PieceType.Name);
            }
            dto.PieceType = enumitem;
        }
        /// <summary>
        /// 清空已停用的引用字段
        /// </summary>
        public void ClearDisabledField(Ufida.T.EAP.Domains.DTO dto)
        {
            // Uses reflection over public instance properties whose type's direct base class is
            // named "DTO" or "UserDefineArticleDTO"; deeper derivations are not matched. When the
            // referenced object's Disabled field is true, both the property and the field named
            // "id" plus the property name are set to null, for example Department and
            // idDepartment.
            if (dto != null)
            {
                foreach (var pp in dto.GetType().GetProperties(BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public))
                {
                    if (pp.PropertyType.BaseType != null)
                    {
                        if (pp.PropertyType.BaseType.Name == "DTO" || pp.PropertyType.BaseType.Name == "UserDefineArticleDTO")
                        {
                            var fieldDto = dto.GetFieldValue(pp.Name) as Ufida.T.EAP.Domains.DTO;
                            if (fieldDto != null)
                            {
                                var disableValue = fieldDto.GetFieldValue("Disabled");
                                if (disableValue != null && (bool)disableValue == true)
                                {
                                    dto.SetFieldValue(pp.Name, null);
                                    dto.SetFieldValue("id" + pp.Name, null);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 单据条件校验
        /// </summary>
        /// <param name="dto"></param>
        private void CheckSave(LogisticsPieceWageSettleVoucherDTO dto)
        {
            // The start-date check is skipped for vouchers carried forward in.
            if (dto.IsCarriedForwardIn == false)
            {
                VoucherHelper.IsVoucherDateLessThanStartDate(dto.VoucherDate);
            }
        }
        /// <summary>
        /// 新增时条件校验
        /// </summary>
        /// <param name="dto"></param>
        public void CheckCreate(LogisticsPieceWageSettleVoucherDTO dto)
        {
            CheckSave(dto);
        }
        /// <summary>
        /// 修改时条件校验
        /// </summary>
        /// <param name="dto"></param>
        public void CheckUpdate(LogisticsPieceWageSettleVoucherDTO dto)
        {
            // The stored auditor is checked only when the voucher type has an audit process. A
            // non-empty auditor blocks the update, and the permission check runs last.
            CheckSave(dto);
            Be.SetDTO(dto);
            if (Be.HasAuditProcess)
            {
                //判断审批状态
                dBSession = DBSessionFactory.getDBSession();
                // The auditor is read from the stored row, not from the DTO, so a client copy with
                // a stale auditor value cannot get past this check.
                var sql = "SELECT auditor FROM PBC_PieceWageSettle where id='" + EscapeSqlValue(dto.ID) + "'";
                UFTable table = dBSession.findTable(sql);
                if (table.DataTable.Rows.Count > 0)
                {
                    if (!string.IsNullOrEmpty(table.DataTable.Rows[0]["auditor"].ToString()))
                    {
                        throw new BusinessException("WL_Voucher_00001", dto.Code);
                    }
                }
            }
            CheckDataAuth(dto);
        }
        /// <summary>
        /// 删除时条件校验
        /// </summary>
        /// <param name="dto"></param>
        public void CheckDelete(LogisticsPieceWageSettleVoucherDTO dto)
        {
            // Same stored-auditor rule as CheckUpdate, plus a refusal while a workflow instance
            // for this voucher is in progress.
            var voucherTypeCode = Be.VoucherTypeCode;
            Be.SetDTO(dto);
            if (Be.HasAuditProcess)
            {
                //判断审批状态
                dBSession = DBSessionFactory.getDBSession();
                var sql = "SELECT auditor FROM PBC_PieceWageSettle where id='" + EscapeSqlValue(dto.ID) + "'";
                UFTable table = dBSession.findTable(sql);
                if (table.DataTable.Rows.Count > 0)
                {
                    if (!string.IsNullOrEmpty(table.DataTable.Rows[0]["auditor"].ToString()))
                    {
                        throw new BusinessException("WL_Voucher_00001", dto.Code);
                    }
                }
                var WF = ServiceFactory.getService<IWFAuditService>();
                if (WF.ChecHasInProcess(voucherTypeCode, dto.ID.ToString()))
                {
                    throw new BusinessException("WL_Voucher_00002", dto.Code);
                }
            }
            CheckDataAuth(dto);
        }
        /// <summary>
        /// 检查编辑权限
        /// </summary>
        /// <param name="dto"></param>
        private void CheckDataAuth(LogisticsPieceWageSettleVoucherDTO dto)
        {
            //员工
            checkPersonAuth(dto);
            //车间
            checkDepartmentAuth(dto);
        }
        /// <summary>
        /// Builds an IN list from every detail's person ID, whatever the detail's status. Data
        /// details are not checked. Each ID must parse as int. Example: persons 5, 7, 5 give
        /// "5,7,5"; if the row permission allows only 5, person 7 is not returned and an exception
        /// names that person.
        /// </summary>
        private void checkPersonAuth(LogisticsPieceWageSettleVoucherDTO dto)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<int, string> personIds = new Dictionary<int, string>();
            int nextIndex = 0;
            foreach (LogisticsPieceWageSettleVoucherDetailDTO item in dto.Details)
            {
                if (item.IdPerson != null)
                {
                    personIds.Add(nextIndex, item.IdPerson.ToString());
                    ++nextIndex;
                }
            }
            personIds.Distinct();
            // A voucher whose details carry no person skips the check.
            if (personIds.Count <= 0) return;
            for (int i = 0; i < personIds.Count; i++)
            {
                sb.Append(int.Parse(personIds[i]));
                sb.Append(",");
            }
            sb.Remove(sb.Length - 1, 1);
            var ids = sb.ToString();
            IPersonService _personService = ServiceFactory.getService<IPersonService>();
            var rowAuth = GetRowAuth("96"); // id权限过滤
            // A null or "1=1" permission string means no restriction; any other value is treated
            // as a list of allowed IDs.
            rowAuth = ((rowAuth ?? "1=1").Trim() != "1=1" ? $" PersonDTO.ID in({rowAuth}) " : " 1=1 ");
            var PersonList = _personService.FindList(rowAuth + " and PersonDTO.ID in(" + ids + ") ");
            Dictionary<int, string> Personepts = new Dictionary<int, string>();
            foreach (PersonDTO item in PersonList)
            {
                Personepts.Add(int.Parse(item.ID.ToString()), item.Code);
            }
            for (int i = 0; i < personIds.Count; i++)
            {
                if (!Personepts.ContainsKey(int.Parse(personIds[i])))
                {
                    // The name and code for the message are fetched without permission filtering,
                    // because the filtered search did not return this person.
                    PersonDTO deptDto = _personService.FindByIdNoAuth(personIds[i]);
                    throw new Exception(string.Format("没有此员工的权限！姓名：{0} 编码：{1}", deptDto.Name, deptDto.Code));

                }
            }

        }
        /// <summary>
        /// Same procedure as checkPersonAuth, applied to detail department IDs with archive "240".
        /// </summary>
        private void checkDepartmentAuth(LogisticsPieceWageSettleVoucherDTO dto)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<int, string> departmentIds = new Dictionary<int, string>();
            int nextIndex = 0;
            foreach (LogisticsPieceWageSettleVoucherDetailDTO item in dto.Details)
            {
                if (item.IdDepartment != null)
                {
                    departmentIds.Add(nextIndex, item.IdDepartment.ToString());
                    ++nextIndex;
                }
            }
            departmentIds.Distinct();
            if (departmentIds.Count <= 0) return;
            for (int i = 0; i < departmentIds.Count; i++)
            {
                sb.Append(int.Parse(departmentIds[i]));
                sb.Append(",");
            }
            sb.Remove(sb.Length - 1, 1);
            var ids = sb.ToString();
            IDepartmentService _departmentService = ServiceFactory.getService<IDepartmentService>();
            var rowAuth = GetRowAuth("240"); // id权限过滤
            rowAuth = ((rowAuth ?? "1=1").Trim() != "1=1" ? $" DepartmentDTO.ID in({rowAuth}) " : " 1=1 ");
            var departmentList = _departmentService.FindList(rowAuth + " and DepartmentDTO.ID in(" + ids + ") ");
            Dictionary<int, string> Departments = new Dictionary<int, string>();
            foreach (DepartmentDTO item in departmentList)
            {
                Departments.Add(int.Parse(item.ID.ToString()), item.Code);
            }
            for (int i = 0; i < departmentIds.Count; i++)
            {
                if (!Departments.ContainsKey(int.Parse(departmentIds[i])))
                {
                    DepartmentDTO deptDto = _departmentService.FindByIdNoAuth(departmentIds[i]);
                    throw new Exception(string.Format("没有此车间的权限！名称：{0} 编码：{1}", deptDto.Name, deptDto.Code));
                }
            }

        }

        /// <summary>
        /// Returns null, which callers treat as no restriction, when IsControlArchivesAuth is true
        /// for the current user. Otherwise it returns the held row-permission text, which callers
        /// insert into an IN list.
        /// </summary>
        private string GetRowAuth(string archivesId)
        {
            var userId = BusinessContext.Current.UserInfo.UserID;
            var rowAuthSevice = ServiceFactory.getService<IRowAuthService>();
            if (rowAuthSevice.IsControlArchivesAuth(userId, archivesId))
            {
                return null;
            }
            var holdRowAuthService = ServiceFactory.getService<IHoldRowAuthService>();
            return holdRowAuthService.GetRowAuth(userId, archivesId);
        }
        /// <summary>
        /// 转义查询条件中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSqlValue(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }
        /// <summary>
        /// 取消审核时条件校验
        /// </summary>
        /// <param name="dto"></param>
        public void CheckUnaudit(LogisticsPieceWageSettleVoucherDTO dto)
        {
            if (string.IsNullOrEmpty(dto.Auditor))
            {
                throw new BusinessException("WL_Voucher_00004");
            }

            if (dto.IsGiveOut != null && dto.IsGiveOut.Code == "02")
            {
                throw new BusinessException("WL_Voucher_00020");
            }
            foreach (var item in dto.Details)
            {
                if (item.WagesSettleVoucherId != null && item.WagesSettleVoucherId.ToString() != "0")
                {
                    //数据结存数据 Id有值 且不为0
                    string msgText = string.Format("薪资核算单号：{0}，员工姓名：{1}", item.WagesSettleVoucherCode, item.Person.Name);
                    throw new BusinessException("WL_Voucher_00021", msgText);
                }
            }
        }
        #endregion
        #endregion
    }
}
