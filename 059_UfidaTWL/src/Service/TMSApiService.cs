/*
 * Pulls driver piecework rows from a TMS endpoint, turns them into selection rows for the
 * logistics piece-wage settle voucher, and works out piece quantities and labour prices from them.
 * GetLogisticsPieceDetail fetches, checks, converts and rule-filters rows and keeps the result in
 * a session cache under CacheForSelectTmsKey. ConvertFromTmsSourceDataDetailIds later reads that
 * cache, keeps the rows the user picked and fills a voucher DTO, so it must run after a fetch and
 * within the cache lifetime. The BudgetLogisticsSalaryByTmsData overloads run the same convert,
 * filter and pricing steps on posted data without the cache, and report a success or failure entry
 * per source row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.BAP.BusinessApplication;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Cache.Interface;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DTO.Interface;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.VCache;
using Ufida.T.EAP.Voucher.Interface;
using Ufida.T.PBC.DTO;
using Ufida.T.PBC.Interface;
using Ufida.T.PBC.Service;
using Ufida.T.SCM.Base;
using Ufida.T.SM.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.WL.BP;
using Ufida.T.WL.DTO;
using Ufida.T.WL.Interface;
using Newtonsoft.Json;
using System.Collections;
using Ufida.T.EAP.Report.Model;
using Ufida.T.WL.BE;

namespace Ufida.T.WL.Service
{
    /// <summary>
    /// Keeps state across calls: the lookup dictionaries below fill up as rows are converted and
    /// are never cleared, so one instance keeps returning the first DTO it fetched for an ID, for
    /// as long as the instance lives.
    /// </summary>
    public class TMSApiService : ITMSApiService
    {
        /// <summary>
        /// Relative paths handed to TMSHelper.CCRequest. The first returns the piecework detail
        /// rows matching a query; the second receives accounting-state updates and returns one
        /// response per row.
        /// </summary>
        private string api_GetLogisticsPieceDetail = "/tms/distribution/getDistributionPieceworkDetail";
        private string api_UpdateLogisticsPieceState = "/tms/distribution/updateDistributionPieceworkDetail";
        // 物流司机工资拟制 SelectTmsDataForLogisticsPieceWageSettleVoucherCacheKey_{用户ID}_{用户名}
        private static string CacheForSelectTmsKey = String.Format("SelectTmsDataForLogisticsPieceWageSettleVoucherCacheKey_{0}_{1}",
                                                       (TPContext.Current.User as UserInfo).UserID,
                                                       (TPContext.Current.User as UserInfo).UserName);
        /// <summary>
        /// Session-level cache shared by three methods under one key: GetLogisticsPieceDetail
        /// writes the selectable rows, ConvertFromTmsSourceDataDetailIds reads them back and
        /// ClearSelectTmsDataCache deletes them.
        /// </summary>
        protected ICacheService cacheService = ServiceFactory.getService<ICacheService>();
        IVoucherTypeService voucherTypeService = ServiceFactory.getService<IVoucherTypeService>();

        IPersonService personService = ServiceFactory.getService<IPersonService>();
        /// <summary>
        /// Memo of personService.FindById keyed by the raw ID object; a null result is stored too,
        /// so a missing person is looked up only once per instance.
        /// </summary>
        Dictionary<object, PersonDTO> personDics = new Dictionary<object, PersonDTO>();

        ITruckService truckService = ServiceFactory.getService<ITruckService>();

        /// <summary>
        /// Memo of truckService.FindById, filled by GetCarDTO in the same check-then-fetch way.
        /// </summary>
        Dictionary<object, TruckDTO> truckDics = new Dictionary<object, TruckDTO>();

        IPartnerService partnerService = ServiceFactory.getService<IPartnerService>();
        /// <summary>
        /// Memo of partnerService.FindById, filled by GetPartnerDTO; the customer's district,
        /// receive mode and labour price type are read from these DTOs later.
        /// </summary>
        Dictionary<object, PartnerDTO> partnerDTODics = new Dictionary<object, PartnerDTO>();


        IEnumService enumService = ServiceFactory.getService<IEnumService>();
        /// <summary>
        /// Compared trimmed and case-insensitively against each row's salaryAccountingStatusEnum;
        /// rows in any other state are skipped by both the conversion and the data check.
        /// </summary>
        string tmsSalaryAccountingStatusState_NOTACCOUNTED = "NOT_ACCOUNTED";
        string tmsSalaryAccountingStatusState_ACCOUNTED = "ACCOUNTED";

        IInventoryService inventoryService = ServiceFactory.getService<IInventoryService>();
        /// <summary>
        /// Memo of inventoryService.FindById; the inventory decides whether a row is kept at all
        /// and which unit its piece quantity is counted in.
        /// </summary>
        Dictionary<object, InventoryDTO> inventoryDics = new Dictionary<object, InventoryDTO>();
        /// <summary>
        /// Stamped as DataFrom on every data detail built in ConvertSelectDataToGetLabourPrice.
        /// </summary>
        EnumItem dataFrom = PBCEnumItemHelper.Enum_WL_DataFrom_01;

        IUnitService unitService = ServiceFactory.getService<IUnitService>();
        /// <summary>
        /// Memo of unitService.FindById, filled by GetUnitDTO for base, aux and unit 1 lookups.
        /// </summary>
        Dictionary<object, AA.DTO.UnitDTO> unitDics = new Dictionary<object, AA.DTO.UnitDTO>();
        Dictionary<object, AA.DTO.UnitDTO> unit2Dics = new Dictionary<object, AA.DTO.UnitDTO>();
        /// <summary>
        /// Driver piece unit kinds compared by Id in ConvertSelectDataToGetLabourPrice: _01 always
        /// counts in the base unit, _02 follows the inventory's sale unit and _03 its stock unit.
        /// </summary>
        EnumItem inventoryDriverPieceUnit_01 = PBCEnumItemHelper.Enum_DriverPieceUnit_01;
        EnumItem inventoryDriverPieceUnit_02 = PBCEnumItemHelper.Enum_DriverPieceUnit_02;
        EnumItem inventoryDriverPieceUnit_03 = PBCEnumItemHelper.Enum_DriverPieceUnit_03;

        /// <summary>
        /// Voucher-side service that does property sync, rule matching, labour pricing and building
        /// details from data details; every heavy step in this class goes through it.
        /// </summary>
        ILogisticsPieceWageSettleVoucher logisticsPieceWageSettleService = ServiceFactory.getService<ILogisticsPieceWageSettleVoucher>();
        /// <summary>
        /// Used only to run the voucher calculation at the end of
        /// ConvertFromTmsSourceDataDetailIds.
        /// </summary>
        IVoucherService ivs = ServiceFactory.getService<IVoucherService>();

        /// <summary>
        /// Piece quantity kinds: _01 when only the signed multiplier is non-zero, _02 when only the
        /// abnormal multiplier is, _03 when both are, as set by SetPieceQuantityTypeAndCountWeight
        /// and the split paths.
        /// </summary>
        EnumItem WL_PieceQuantityType_01 = PBCEnumItemHelper.Enum_WL_PieceQuantityType_01;
        EnumItem WL_PieceQuantityType_02 = PBCEnumItemHelper.Enum_WL_PieceQuantityType_02;
        EnumItem WL_PieceQuantityType_03 = PBCEnumItemHelper.Enum_WL_PieceQuantityType_03;
        /// <summary>
        /// 通过TMS根据物流微服务的参数获取相应的物流司机工资核算数据
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public IList<SelectForLogisticsPieceWageSettleVoucherDTO> GetLogisticsPieceDetail(TmsGetWLDetailRequestEntity param)
        {
            // Each step is logged at Warn level with a step number; the numbering goes on in
            // ConvertFromTmsSourceDataDetailIds with Step5.
            LogHelper.Warn("TMSApiService.GetLogisticsPieceDetail\t" + "Step1:开始获取TMS数据");
            List<SelectForLogisticsPieceWageSettleVoucherDTO> targetDataList = new List<SelectForLogisticsPieceWageSettleVoucherDTO>();
            // TMS uses its own logistics status codes, so the caller's status filter is converted
            // in place before the request; the param object passed in is left holding TMS codes.
            if (param.logisticsStatusEnums != null)
            {
                for (int i = 0; i < param.logisticsStatusEnums.Count; i++)
                {
                    param.logisticsStatusEnums[i] = TMSHelper.ConvertWLToTMSLogisticsStatus(param.logisticsStatusEnums[i]);
                }
            }
            try
            {
                // Every failure from here on, including a null result object, ends in the catch
                // blocks below and reaches the caller as error code WL_TMSInfo_00001.
                DataEntity<TmsPieceworkDataDetailEntity> result = TMSHelper.CCRequest<DataEntity<TmsPieceworkDataDetailEntity>>(api_GetLogisticsPieceDetail, param);
                // A null row list counts as no data: the method then returns the empty list and
                // leaves the cache as it was.
                if (result.distributionPieceworkDetaiDtolList != null)
                {
                    LogHelper.Warn(string.Format("TMSApiService.GetLogisticsPieceDetail\t"
                            + "Step2:获取TMS司机核算数据共{0}条", result.distributionPieceworkDetaiDtolList.Count));
                    // Flags bad rows with an ErrorMsg dynamic field and returns their text. The
                    // rows are only logged here, not removed, because ConvertTmsDataToSelectWLData
                    // drops the same rows through its own product and employee checks.
                    string msgErrSB = CheckTmsSourceDataDetail(result.distributionPieceworkDetaiDtolList);
                    if (!string.IsNullOrEmpty(msgErrSB))
                    {
                        LogHelper.Warn("TMSApiService.GetLogisticsPieceDetail\r\n" + "其中错误数据" + msgErrSB);
                    }
                    LogHelper.Warn("TMSApiService.GetLogisticsPieceDetail\t"
                            + "Step3:转换TMS司机核算数据至司机工资核算单选单DTO");
                    // Fills targetDataList in place; a row survives only when it is not yet
                    // accounted, has a product and an employee, its inventory is set for piece
                    // wage and its logistics status converts.
                    ConvertTmsDataToSelectWLData(targetDataList, result.distributionPieceworkDetaiDtolList);
                    // The list is replaced by the filtered copy, so later steps see only rows the
                    // rule service matched.
                    targetDataList = FilterByDriverSalaryAccountingRuleSetting(targetDataList);
                    if (targetDataList.Count > 0)
                    {
                        // Logged and cached only when at least one row matched a rule; an empty
                        // result writes nothing, leaving whatever the key already holds.
                        LogHelper.Warn(string.Format("TMSApiService.GetLogisticsPieceDetail\t" + "Step4:获取TMS司机核算数据满足司机核算规则共{0}条", targetDataList.Count));
                        // CacheForSelectTmsKey is static, so it is built once, when the type
                        // initialises, from the user then in TPContext, and every instance reuses
                        // that string. Rows stay for 30 minutes, which is the window for the
                        // follow-up selection call; the list is cached before the sort below, so
                        // the cache holds the unsorted order.
                        cacheService.SetCache(CacheForSelectTmsKey, targetDataList, CacheLevel.Sys, Ufida.T.EAP.Cache.Interface.DataType.session, DateTime.Now.AddMinutes(30));
                    }
                    // Enumerable.OrderBy is stable and each call re-sorts the whole list, so the
                    // last key is the primary one: the result is ordered by SourceVoucherTypeName,
                    // ties by SourceVoucherDate, then PersonName, then InventoryCode.
                    targetDataList = targetDataList.OrderBy(t => t.InventoryCode)
                                                   .OrderBy(t => t.PersonName)
                                                   .OrderBy(t => t.SourceVoucherDate)
                                                   .OrderBy(t => t.SourceVoucherTypeName)
                                                   .ToList();
                }
            }
            catch (BusinessException bx)
            {
                // An exception already carrying WL_TMSInfo_00001 is rethrown as it is, so it is
                // not logged or wrapped twice; any other business error is logged with its stack
                // trace and replaced by that code.
                if (!bx.ErrorCode.Equals("WL_TMSInfo_00001"))
                {
                    LogHelper.Error("methodName:" + MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + MethodBase.GetCurrentMethod().Name + " ErrorMes:" + bx.Message + " StackTrace:" + bx.StackTrace);
                    throw new BusinessException("WL_TMSInfo_00001", "日志文件：LogTMSData.log");
                }
                else
                    throw bx;
            }
            catch (Exception ex)
            {
                // Any other exception is logged the same way and mapped to the same code, so
                // callers see one error kind for every failed fetch, pointing them to the log file
                // named in the message.
                LogHelper.Error("methodName:" + MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + MethodBase.GetCurrentMethod().Name + " ErrorMes:" + ex.Message + " StackTrace:" + ex.StackTrace);
                throw new BusinessException("WL_TMSInfo_00001", "日志文件：LogTMSData.log");
            }
            // Returns the sorted, rule-matched rows, or an empty list when TMS sent none or none
            // matched.
            return targetDataList;
        }

        /// <summary>
        /// 更新TMS司机核算状态
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public IList<TmsUpdateStatusResponseEntity> UpdateLogisticsPieceState(TmsUpdateStatusRequestEntity param)
        {
            // Posts param unchanged and returns the responses TMS sends back; there is no catch
            // here, so a failure from TMSHelper.CCRequest reaches the caller as thrown.
            LogHelper.Warn("TMSApiService.UpdateLogisticsPieceState\t" + "Step1:回写TMS司机核算数据核算状态");
            List<TmsUpdateStatusResponseEntity> updateDataResult = TMSHelper.CCRequest<List<TmsUpdateStatusResponseEntity>>(api_UpdateLogisticsPieceState, param);
            LogHelper.Warn("TMSApiService.UpdateLogisticsPieceState\t" + "Step2:回写结束");
            return updateDataResult;
        }
        /// <summary>
        /// 依据SelectTmsDataForLogisticsPieceWageSettleVoucher.js选择数据返回拟制单&WLJSON
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="selectSourceIds"></param>
        /// <returns></returns>
        public LogisticsPieceWageSettleVoucherDTO ConvertFromTmsSourceDataDetailIds(LogisticsPieceWageSettleVoucherDTO dto, IList<string> selectSourceIds)
        {
            // Collects the data details built from the picked rows;
            // ConvertSelectDataToGetLabourPrice fills it and GetLabourPrice then prices it in
            // place.
            List<LogisticsPieceWageSettleVoucherDataDetailDTO> selectTmsDataDetailDTOList = new List<LogisticsPieceWageSettleVoucherDataDetailDTO>();

            List<SelectForLogisticsPieceWageSettleVoucherDTO> selectTmsData = null;
            try
            {
                // A cache read error and a missing entry both become WL_TMSInfo_00003, which
                // covers a fetch that never ran in this session or whose 30 minutes have passed.
                selectTmsData = cacheService.GetCache<List<SelectForLogisticsPieceWageSettleVoucherDTO>>(CacheForSelectTmsKey, Ufida.T.EAP.Cache.Interface.DataType.session, CacheLevel.Sys);
            }
            catch (Exception) {
                throw new BusinessException("WL_TMSInfo_00003");
            }
                
            // Throws whenever the cache holds nothing, whatever selectSourceIds contains.
            if (selectSourceIds.Count > 0 && selectTmsData == null || selectTmsData == null)
            {
                throw new BusinessException("WL_TMSInfo_00003");
            }

            //通过Id过滤
            selectTmsData = selectTmsData.Where(t => selectSourceIds.Contains(t.ID.ToString())).ToList();

            //拟制单设置数据源
            logisticsPieceWageSettleService.SyncDtoProperty(dto);

            // Receives the failure text from GetLabourPrice and becomes the exception message when
            // pricing fails.
            string msgErrStr = string.Empty;

            // Picked IDs are matched as strings against each cached row's ID, so unknown IDs are
            // ignored; the log lists the requested IDs, not the matched ones.
            LogHelper.Warn("TMSApiService.GetLogisticsPieceDetail" +
                 " Step5:用户选择TMS司机核算数据共" + selectTmsData.Count +
                 "条,数据ID:" + String.Join(",", selectSourceIds));
            // Turns each picked row into one data detail, or two when a part-signed row splits
            // into signed and abnormal lines; rows without a RuleSettingPlan give nothing.
            ConvertSelectDataToGetLabourPrice(selectTmsDataDetailDTOList, selectTmsData);

            // An empty list here means none of the picked rows carried a matched rule plan.
            if (selectTmsDataDetailDTOList.Count == 0)
                throw new BusinessException("WL_RuleSetting_00002");
            // GetLabourPrice writes prices onto the data details in the list; a false return stops
            // the whole selection, nothing is merged into dto.
            if (!logisticsPieceWageSettleService.GetLabourPrice(selectTmsDataDetailDTOList, out msgErrStr))
            {
                throw new BusinessException(msgErrStr);
            }

            // Details of dto still marked Unchanged are switched to Modified before
            // GetDTOByDataDetails merges the new data details into dto.
            dto.Details.ForEach(t =>
            {
                if (t.Status == DTOStatus.Unchanged)
                    t.Status = DTOStatus.Modified;
            });
            logisticsPieceWageSettleService.GetDTOByDataDetails(dto, selectTmsDataDetailDTOList, false);

            // Each detail is synced again after the merge, and then the header is synced last with
            // the extra arguments null and false.
            dto.Details.ForEach(detail =>
            {
                logisticsPieceWageSettleService.SyncDtoProperty(detail);
            });

            //拟制单返回数据
            logisticsPieceWageSettleService.SyncDtoProperty(dto, null, false);
            // __ReSyn is set as the string true on the header, on every detail and on every data
            // detail, while FromTMS is a boolean true on the header only.
            dto.SetDynamicFieldValue("__ReSyn", "true");
            dto.SetDynamicFieldValue("FromTMS", true);
            foreach (var item in dto.Details)
            {
                item.SetDynamicFieldValue("__ReSyn", "true");
                foreach (var data in item.DataDetails)
                {
                    data.SetDynamicFieldValue("__ReSyn", "true");
                }
            }
            // Runs the voucher calculation under the voucher code LogisticsPieceWageSettleVoucher;
            // dto is changed in place and also returned.
            ivs.Caculate("LogisticsPieceWageSettleVoucher", dto);
            return dto;
        }

        /// <summary>
        /// 清除TMS拉取数据缓存
        /// </summary>
        public void ClearSelectTmsDataCache()
        {
            // Deletes with the same key, data type and level that GetLogisticsPieceDetail writes,
            // so a later ConvertFromTmsSourceDataDetailIds raises WL_TMSInfo_00003 until the next
            // fetch.
            cacheService.Delete(CacheForSelectTmsKey, Ufida.T.EAP.Cache.Interface.DataType.session, CacheLevel.Sys);
        }

        /// <summary>
        /// 通过TMS司机实时工资结果数据核算物流司机工资
        /// </summary>
        /// <param name="budgetData">TMS司机实时工资结果数据</param>
        /// <returns>物流司机工资核算实时测算结果数据</returns>
        public Object BudgetLogisticsSalaryByTmsData(List<Object> budgetData)
        {
            // Round-trips the untyped list through JSON so each element, whatever its runtime
            // type, is rebound to TmsPieceworkDataDetailEntity by property name before the typed
            // overload runs.
            var dataString = JsonConvert.SerializeObject(budgetData);
            List<TmsPieceworkDataDetailEntity> budgetDataList = JsonConvert.DeserializeObject<List<TmsPieceworkDataDetailEntity>>(dataString);
            return BudgetLogisticsSalaryByTmsData(budgetDataList);
        }

        /// <summary>
        /// 通过TMS司机实时工资结果数据核算物流司机工资
        /// </summary>
        /// <param name="budgetDataStr">TMS司机实时工资结果数据</param>
        /// <returns>物流司机工资核算实时测算结果数据</returns>
        public String BudgetLogisticsSalaryByTmsData(string budgetDataStr)
        {
            // Expects an envelope whose data property holds the row list; the typed overload's
            // result is serialised back to a JSON string for the caller.
            var budgetDataList = JsonConvert.DeserializeObject<TmsResponseEntity<List<TmsPieceworkDataDetailEntity>>>(budgetDataStr);
            return JsonConvert.SerializeObject(BudgetLogisticsSalaryByTmsData(budgetDataList.data));
        }

        /// <summary>
        /// 通过TMS司机实时工资结果数据核算物流司机工资
        /// </summary>
        /// <param name="budgetData">TMS司机实时工资结果数据</param>
        /// <returns>物流司机工资核算实时测算结果数据</returns>
        public Object BudgetLogisticsSalaryByTmsData(List<TmsPieceworkDataDetailEntity> budgetData)
        {
            // Collects one entry per failed source row and one per priced data detail; the entries
            // are put back into input order at the end.
            List<BudgetLogisticsSalaryResponseEntity> result = new List<BudgetLogisticsSalaryResponseEntity>();

            // Numbers the rows from 1 in input order; three rows get IndexOrder 1, 2 and 3, which
            // the final sort uses to put results back in input order.
            int index = 1;
            budgetData.ForEach(t =>
            {
                t.SetDynamicFieldValue("IndexOrder", index++);
                // Every row is forced to NOT_ACCOUNTED so that neither CheckTmsSourceDataDetail
                // nor ConvertTmsDataToSelectWLData drops a budget row for its accounting state.
                t.salaryAccountingStatusEnum = tmsSalaryAccountingStatusState_NOTACCOUNTED;
            });

            // Only its side effect is used here: each row missing a product or an employee gets an
            // ErrorMsg dynamic field.
            CheckTmsSourceDataDetail(budgetData);

            #region 处理不合格数据
            // Each flagged row becomes a failure entry carrying the check's message; these rows
            // take no further part.
            budgetData.Where(t => t.GetDynamicFieldValue("ErrorMsg") != null).ToList().ForEach(item =>
            {
                result.Add(new BudgetLogisticsSalaryResponseEntity()
                {
                    SourceData = item,
                    Success = false,
                    ErrorCode = "",
                    ErrorMsg = item.GetDynamicFieldValue("ErrorMsg").ToString()
                });
            });
            #endregion
            // Only unflagged rows go on to conversion, rule matching and pricing.
            List<TmsPieceworkDataDetailEntity> checkData = budgetData.Where(t => t.GetDynamicFieldValue("ErrorMsg") == null).ToList();


            #region 【测算流程1】：获取无误tms数据
            //转换TMS拉取数据至司机工资核算单默认DTO
            List<SelectForLogisticsPieceWageSettleVoucherDTO> targetDataList = new List<SelectForLogisticsPieceWageSettleVoucherDTO>();
            List<LogisticsPieceWageSettleVoucherDataDetailDTO> tempDataDetailDTOList = new List<LogisticsPieceWageSettleVoucherDataDetailDTO>();
            // Conversion can still drop rows, for instance an inventory not set for piece wage or
            // a status that does not convert; such rows get a result entry only when no row at all
            // survives.
            ConvertTmsDataToSelectWLData(targetDataList, checkData);
            FilterByDriverSalaryAccountingRuleSetting(targetDataList);
            // With nothing left after conversion and rule matching, every checked row is reported
            // as not meeting any driver accounting rule.
            if (targetDataList.Count == 0)
            {
                checkData.ForEach(item =>
                {
                    result.Add(new BudgetLogisticsSalaryResponseEntity()
                    {
                        SourceData = item,
                        Success = false,
                        ErrorCode = "",
                        ErrorMsg = "无满足物流司机核算规则的数据"
                    });
                });
            }
            else
            {
                ConvertSelectDataToGetLabourPrice(tempDataDetailDTOList, targetDataList);
            }
            // Also reached after the empty branch above, where targetDataList is empty and nothing
            // is added. Otherwise it means no converted row had a rule plan, and each converted
            // row reports the rule failure with the SourceData stored on it.
            if (tempDataDetailDTOList.Count == 0)
            {
                targetDataList.ForEach(item =>
                {
                    result.Add(new BudgetLogisticsSalaryResponseEntity()
                    {
                        SourceData = item.GetDynamicFieldValue("SourceData"),
                        Success = false,
                        ErrorCode = "",
                        ErrorMsg = "无满足物流司机核算规则的数据"
                    });
                });
            }
            #endregion

            //获取取价类型
            string msgErrStr = string.Empty;
            // Pricing is all or nothing: one false return marks every data detail as failed, each
            // with its own ErrorMsg field appended to the failure text.
            if (!logisticsPieceWageSettleService.GetLabourPrice(tempDataDetailDTOList, out msgErrStr))
            {
                tempDataDetailDTOList.ForEach(item =>
                {
                    result.Add(new BudgetLogisticsSalaryResponseEntity()
                    {
                        SourceData = item.GetDynamicFieldValue("SourceData"),
                        Success = false,
                        ErrorCode = "",
                        ErrorMsg = string.Format("取价失败{0}", item.GetDynamicFieldValue("ErrorMsg"))
                    });
                });
            }
            else
            {
                // A split part-signed row gives two success entries sharing one SourceData, so
                // that source id appears twice in the output, once per line.
                tempDataDetailDTOList.ForEach(dataDetail =>
                {
                    result.Add(new BudgetLogisticsSalaryResponseEntity()
                    {
                        SourceData = dataDetail.GetDynamicFieldValue("SourceData"),
                        Success = true,
                        ErrorCode = "",
                        ErrorMsg = "",
                        ResultData = new BudgetSalaryData()
                        {
                            Amount = dataDetail.Amount,
                            PieceQuantity = dataDetail.PieceQuantity,
                            LabourPrice = dataDetail.LabourPrice,
                            CountWeight = dataDetail.CountWeight,
                            SignedQuantity = dataDetail.GetFieldValue("SignedQuantity"),
                            PieceworkUomId = dataDetail.GetDynamicFieldValue("PieceworkUomId"),
                            AbnormalSignedQuantity = dataDetail.GetFieldValue("AbnormalSignedQuantity"),
                            AbnormalPieceworkUomId = dataDetail.GetDynamicFieldValue("AbnormalPieceworkUomId")
                        }
                    });
                });
            }

            // Orders by the IndexOrder stamped at the start; the sort is stable, so the two
            // entries of a split row keep their relative order.
            result = result.OrderBy(t => (int)((t.SourceData as TmsPieceworkDataDetailEntity)?.GetDynamicFieldValue("IndexOrder"))).ToList();
            // SourceData is then cut down to an anonymous object holding only the TMS row id, so
            // callers get ids back rather than whole rows.
            result.ForEach(t => t.SourceData = new { id = (t.SourceData as TmsPieceworkDataDetailEntity)?.id });
            return result;
        }

        #region 非接口方法
        /// <summary>
        /// 通过Tms数据转换成SelectForLogisticsPieceWageSettleVoucherDTO数据
        /// </summary>
        /// <param name="targetDataList"></param>
        /// <param name="tmsPieceworkDataDetailEntity"></param>
        /// <returns></returns>
        private List<SelectForLogisticsPieceWageSettleVoucherDTO> ConvertTmsDataToSelectWLData(List<SelectForLogisticsPieceWageSettleVoucherDTO> targetDataList, List<TmsPieceworkDataDetailEntity> tmsPieceworkDataDetailEntity)
        {
            // Appends to the list passed in and also returns it; a null list is replaced locally,
            // so the caller sees that new list only through the return value.
            SelectForLogisticsPieceWageSettleVoucherDTO tempData;
            if (targetDataList == null)
                targetDataList = new List<SelectForLogisticsPieceWageSettleVoucherDTO>();

            foreach (TmsPieceworkDataDetailEntity detail in tmsPieceworkDataDetailEntity)
            {
                // Rows are skipped, in this order, when the accounting state is missing or not
                // NOT_ACCOUNTED, when product or employee is null or zero, when the inventory is
                // missing or not set for piece wage, and when the logistics status does not
                // convert.
                if (detail.salaryAccountingStatusEnum == null)
                    continue;

                if (!detail.salaryAccountingStatusEnum.Trim().ToLower().Equals(tmsSalaryAccountingStatusState_NOTACCOUNTED.ToLower()))
                    continue;

                if (detail.productId == null || detail.productId == 0)
                    continue;
                if (detail.employeeId == null || detail.employeeId == 0)
                    continue;

                tempData = new SelectForLogisticsPieceWageSettleVoucherDTO();
                tempData.IdInventory = detail.productId;
                // Memoised lookup: a product already seen returns the stored DTO without another
                // service call.
                tempData.Inventory = GetInventoryDTO(tempData.IdInventory);
                //只查询启用物流计件产品的装车单
                if (tempData.Inventory == null || !tempData.Inventory.IsUseSettlePieceWage)
                    continue;

                // refBoName is looked up as a voucher type code; an unknown code leaves the type,
                // its ID and its name null without dropping the row.
                tempData.SourceVoucherType = this.voucherTypeService.FindByCode(detail.refBoName);
                tempData.SourceVoucherTypeId = tempData.SourceVoucherType?.ID;
                tempData.SourceVoucherTypeName = tempData.SourceVoucherType?.Name;
                tempData.SourceVoucherCode = detail.refVoucherCode;
                tempData.SourceVoucherDate = detail.refBizDate;
                tempData.SourceVoucherDetailId = detail.refVoucherDetailId;
                tempData.SourceVoucherID = detail.refVoucherId;
                tempData.SaleOrderCode = detail.code;

                tempData.IdPerson = detail.employeeId;
                // Person is looked up by employee ID; a null person only leaves PersonName empty
                // here, but ConvertSelectDataToGetLabourPrice reads the person's department later.
                tempData.Person = GetPersonDTO(tempData.IdPerson);
                tempData.PersonName = tempData.Person?.Name;
                // Vehicle and customer are optional and looked up only when their ID is present;
                // the district name comes from the customer's district.
                tempData.IdCar = detail.vehicleId;
                if (tempData.IdCar != null)
                {
                    tempData.Car = GetCarDTO(tempData.IdCar);
                    tempData.CarName = tempData.Car?.Name;
                }
                tempData.CarSourceEnum = detail.vehicleSourceEnumObj;

                tempData.IdCustomer = detail.custVendorId;
                if (tempData.IdCustomer != null)
                {
                    tempData.Customer = GetPartnerDTO(tempData.IdCustomer);
                    tempData.CustomerName = tempData.Customer?.Name;
                    tempData.DistrictName = tempData.Customer != null ? tempData.Customer?.District?.Name : null;
                }
                // A status that TMSHelper cannot map comes back null, and the whole row is then
                // dropped by the check below.
                tempData.LogisticsStatus = TMSHelper.ConvertTMSToWLLogisticsStatus(detail.logisticsStatusEnum);

                if (tempData.LogisticsStatus != null)
                {
                    tempData.SigningDate = detail.signedDate;
                    tempData.SignedResason = detail.signedResasonEnumObj;
                    tempData.InventoryCode = tempData.Inventory?.Code;
                    tempData.InventoryName = tempData.Inventory?.Name;
                    tempData.InventorySpecification = tempData.Inventory?.Specification;

                    // The names of freeItem0 to freeItem9 become dynamic fields of the same names;
                    // these keys travel on to the data detail with the row's other dynamic fields.
                    if (detail.freeItem != null)
                    {
                        if (detail.freeItem.freeItem0 != null)
                        {
                            tempData.SetDynamicFieldValue("freeItem0", detail.freeItem.freeItem0.Name);
                        }
                        if (detail.freeItem.freeItem1 != null)
                        {
                            tempData.SetDynamicFieldValue("freeItem1", detail.freeItem.freeItem1.Name);
                        }
                        if (detail.freeItem.freeItem2 != null)
                        {
                            tempData.SetDynamicFieldValue("freeItem2", detail.freeItem.freeItem2.Name);
                        }
                        if (detail.freeItem.freeItem3 != null)
                        {
                            tempData.SetDynamicFieldValue("freeItem3", detail.freeItem.freeItem3.Name);
                        }
                        if (detail.freeItem.freeItem4 != null)
                        {
                            tempData.SetDynamicFieldValue("freeItem4", detail.freeItem.freeItem4.Name);
                        }
                        if (detail.freeItem.freeItem5 != null)
                        {
                            tempData.SetDynamicFieldValue("freeItem5", detail.freeItem.freeItem5.Name);
                        }
                        if (detail.freeItem.freeItem6 != null)
                        {
                            tempData.SetDynamicFieldValue("freeItem6", detail.freeItem.freeItem6.Name);
                        }
                        if (detail.freeItem.freeItem7 != null)
                        {
                            tempData.SetDynamicFieldValue("freeItem7", detail.freeItem.freeItem7.Name);
                        }
                        if (detail.freeItem.freeItem8 != null)
                        {
                            tempData.SetDynamicFieldValue("freeItem8", detail.freeItem.freeItem8.Name);
                        }
                        if (detail.freeItem.freeItem9 != null)
                        {
                            tempData.SetDynamicFieldValue("freeItem9", detail.freeItem.freeItem9.Name);
                        }

                    }

                    // Raw TMS quantities are kept as unit 1 and unit 2 pairs for signed and
                    // unsigned goods; the base and aux values are worked out from them below.
                    tempData.SignedIdUnit1 = detail.transUomId;
                    tempData.SignedQuantity1 = detail.signedQty;
                    tempData.SignedIdUnit2 = detail.trans2UomId;
                    tempData.SignedQuantity2 = detail.signed2Qty;

                    tempData.UnSignedIdUnit1 = detail.unsignedUomId;
                    tempData.UnSignedQuantity1 = detail.unsignedQty;
                    tempData.UnSignedIdUnit2 = detail.unsigned2UomId;
                    tempData.UnSignedQuantity2 = detail.unsigned2Qty;

                    tempData.SignedBaseQuantity = detail.baseSignedQty;
                    tempData.SignedBaseIdUnit = detail.baseUomId;
                    tempData.SignedBaseUnit = GetUnitDTO(tempData.SignedBaseIdUnit);
                    tempData.SignedBaseUnitName = tempData.SignedBaseUnit?.Name;

                    // With the unsigned unit equal to the base unit the unsigned quantity is
                    // already in base; otherwise the base quantity sent by TMS is used. For
                    // example base 5, unsignedUomId 5 and unsignedQty 3 give 3.
                    if (detail.unsignedUomId != null && detail.unsignedUomId > 0)
                    {
                        tempData.UnSignedBaseQuantity = (detail.baseUomId == detail.unsignedUomId) ? detail.unsignedQty : detail.baseUnsignedQty;
                        tempData.UnSignedBaseIdUnit = detail.baseUomId;
                        tempData.UnSignedBaseUnit = GetUnitDTO(tempData.UnSignedBaseIdUnit);
                        tempData.UnSignedBaseUnitName = tempData.UnSignedBaseUnit?.Name;
                    }

                    // The aux unit is whichever of the two signed units is not the base. For
                    // example base 5, transUomId 7, trans2UomId 5 and signedQty 4 give aux
                    // quantity 4 in unit 7; if both units equal the base, or neither does, no aux
                    // value is set.
                    if (detail.transUomId != null && detail.transUomId > 0)
                    {
                        if (detail.trans2UomId != null && detail.trans2UomId > 0)
                        {
                            if (detail.baseUomId != detail.transUomId && detail.baseUomId == detail.trans2UomId)
                            {
                                tempData.SignedAuxQuantity = detail.signedQty;
                                tempData.SignedAuxIdUnit = detail.transUomId;
                            }
                            if (detail.baseUomId == detail.transUomId && detail.baseUomId != detail.trans2UomId)
                            {
                                tempData.SignedAuxQuantity = detail.signed2Qty;
                                tempData.SignedAuxIdUnit = detail.trans2UomId;
                            }
                            tempData.SignedAuxUnit = tempData.SignedAuxIdUnit == null ? null : GetUnitDTO(tempData.SignedAuxIdUnit);
                            tempData.SignedAuxUnitName = tempData.SignedAuxUnit?.Name;

                        }
                    }

                    // Same choice for unsigned goods, and here the unsigned base quantity is also
                    // reset to the quantity given in the base unit, overriding the value set
                    // above.
                    if (detail.unsignedUomId != null && detail.unsignedUomId > 0)
                    {
                        if (detail.unsigned2UomId != null && detail.unsigned2UomId > 0)
                        {
                            if (detail.baseUomId != detail.unsignedUomId && detail.baseUomId == detail.unsigned2UomId)
                            {
                                tempData.UnSignedAuxQuantity = detail.unsignedQty;
                                tempData.UnSignedAuxIdUnit = detail.unsignedUomId;
                                tempData.UnSignedBaseQuantity = detail.unsigned2Qty;
                            }
                            if (detail.baseUomId == detail.unsignedUomId && detail.baseUomId != detail.unsigned2UomId)
                            {
                                tempData.UnSignedAuxQuantity = detail.unsigned2Qty;
                                tempData.UnSignedAuxIdUnit = detail.unsigned2UomId;
                                tempData.UnSignedBaseQuantity = detail.unsignedQty;
                            }

                            tempData.UnSignedAuxUnit = tempData.UnSignedAuxIdUnit == null ? null : GetUnitDTO(tempData.UnSignedAuxIdUnit);
                            tempData.UnSignedAuxUnitName = tempData.UnSignedAuxUnit?.Name;
                        }
                    }


                    // For next-distribution and rejection rows the signed base and aux values are
                    // cleared, so only the unsigned side can feed their piece quantity later.
                    if (tempData.LogisticsStatus.Id == WLOperateHelper.WL_NextDistRibution.Id
                        || tempData.LogisticsStatus.Id == WLOperateHelper.WL_Rejection.Id)
                    {
                        tempData.SignedBaseQuantity = null;
                        tempData.SignedBaseIdUnit = null;
                        tempData.SignedBaseUnit = null;
                        tempData.SignedBaseUnitName = null;

                        tempData.SignedAuxQuantity = null;
                        tempData.SignedAuxIdUnit = null;
                        tempData.SignedAuxUnit = null;
                        tempData.SignedAuxUnitName = null;
                    }
                    // IdTms and ID both take the TMS row id; ID is what
                    // ConvertFromTmsSourceDataDetailIds matches the user's picks against.
                    tempData.IdTms = detail.id;
                    tempData.ID = detail.id;
                    // The raw TMS row rides along as SourceData so that priced details and budget
                    // results can be traced back to it.
                    tempData.SetDynamicFieldValue("SourceData", detail);
                    targetDataList.Add(tempData);
                }

            }
            return targetDataList;
        }

        /// <summary>
        /// Select选中数据进行司机工资核算规则验证过滤
        /// </summary>
        /// <param name="targetDataList"></param>
        /// <returns></returns>
        private List<SelectForLogisticsPieceWageSettleVoucherDTO> FilterByDriverSalaryAccountingRuleSetting(List<SelectForLogisticsPieceWageSettleVoucherDTO> targetDataList)
        {
            // An empty list is returned as it is, without calling the rule service.
            if (targetDataList.Count > 0)
            {
                string message = string.Empty;
                // The rule service records its per-row decision in the IsGetMatchedRule dynamic
                // field, and rows without a true value are dropped; a false return means no row
                // matched, and the result is an empty list.
                if (logisticsPieceWageSettleService.GetDriverSalaryAccountingRuleSetting(targetDataList, out message))
                {
                    //租功核算规则过滤
                    targetDataList = targetDataList.Where(t => t.GetDynamicFieldValue("IsGetMatchedRule") != null &&
                                                                (bool)(t.GetDynamicFieldValue("IsGetMatchedRule"))).ToList();
                }
                else
                {
                    //没有符合物流司机核算规则
                    targetDataList = new List<SelectForLogisticsPieceWageSettleVoucherDTO>();
                }
            }
            return targetDataList;
        }

        /// <summary>
        /// 通过Select导致限行数据转换成取价Page
        /// </summary>
        /// <param name="tempDataDetailDTOList"></param>
        /// <param name="selectTmsData"></param>
        /// <returns></returns>
        private List<LogisticsPieceWageSettleVoucherDataDetailDTO> ConvertSelectDataToGetLabourPrice(List<LogisticsPieceWageSettleVoucherDataDetailDTO> tempDataDetailDTOList, List<SelectForLogisticsPieceWageSettleVoucherDTO> selectTmsData)
        {
            // A null list is replaced locally and then visible only through the return value; the
            // callers here pass their own list and read it afterwards.
            if (tempDataDetailDTOList == null)
                tempDataDetailDTOList = new List<LogisticsPieceWageSettleVoucherDataDetailDTO>();

            LogisticsPieceWageSettleVoucherDataDetailDTO tempDataDetailDTO = null;
            LogisticsPieceWageSettleVoucherDataDetailDTO abnormalDataDetailDTO = null;

            SCMEnum.GetEnumValue("TruckSource", "01");

            foreach (SelectForLogisticsPieceWageSettleVoucherDTO item in selectTmsData)
            {
                // Rows without a RuleSettingPlan dynamic field of type
                // DriverSalaryAccountingRuleSettingDTO give no data detail; its two multipliers
                // drive every quantity below.
                DriverSalaryAccountingRuleSettingDTO ruleSettingDTO = item.GetDynamicFieldValue("RuleSettingPlan") as DriverSalaryAccountingRuleSettingDTO;
                if (ruleSettingDTO != null)
                {
                    tempDataDetailDTO = new LogisticsPieceWageSettleVoucherDataDetailDTO();
                    // Reset for each row, since a clone is made only on the part-signed split
                    // paths and is added after the main detail when present.
                    abnormalDataDetailDTO = null;

                    tempDataDetailDTO.Status = DTOStatus.New;
                    tempDataDetailDTO.DataFrom = dataFrom;
                    tempDataDetailDTO.IdTMS = item.ID;

                    tempDataDetailDTO.IdSourceVoucherType = item.SourceVoucherTypeId;
                    tempDataDetailDTO.SourceVoucherType = item.SourceVoucherType;
                    tempDataDetailDTO.SourceVoucherCode = item.SourceVoucherCode;
                    // A missing source date becomes DateTime.MinValue; a missing signing date
                    // makes the piece-wage date today, with the time stripped.
                    tempDataDetailDTO.SourceVoucherDate = item.SourceVoucherDate == null ? DateTime.MinValue : (DateTime)item.SourceVoucherDate;
                    tempDataDetailDTO.SourceVoucherDetailId = item.SourceVoucherDetailId;
                    tempDataDetailDTO.SourceVoucherId = item.SourceVoucherID;
                    tempDataDetailDTO.SaleOrderVoucherCode = null;
                    tempDataDetailDTO.SaleDeliveryVoucherCode = null;
                    tempDataDetailDTO.IdSourceVoucherBusinessType = null;

                    tempDataDetailDTO.PieceWageDate = (item.SigningDate != null ? (DateTime)item.SigningDate : DateTime.Now).Date;
                    tempDataDetailDTO.IdPerson = item.IdPerson;
                    tempDataDetailDTO.IdCustomer = item.IdCustomer;
                    tempDataDetailDTO.TruckSource = item.Car?.TruckSource;
                    tempDataDetailDTO.IdInventory = item.IdInventory;
                    tempDataDetailDTO.LogisticsStatus = item.LogisticsStatus;
                    tempDataDetailDTO.SignedResason = item.SignedResason;
                    // Syncs referenced objects on the new detail before Department and
                    // Specification are read; the Inventory read a few lines down must be non-null
                    // at that point.
                    logisticsPieceWageSettleService.SyncDtoProperty(tempDataDetailDTO);

                    // item.Person must be non-null here; a row whose employee lookup returned null
                    // throws at this line.
                    tempDataDetailDTO.IdDepartment = item.Person.Department.ID;
                    tempDataDetailDTO.Department = item.Person.Department;
                    if (item.Customer != null)
                    {
                        tempDataDetailDTO.IdDistrict = item.Customer.District?.ID;
                        tempDataDetailDTO.District = item.Customer.District;
                        tempDataDetailDTO.ReceiveMode = item.Customer.ReceiveMode;
                        tempDataDetailDTO.CustomerLabourPriceType = item.Customer.CustomerLabourPriceType;
                    }
                    tempDataDetailDTO.Specification = tempDataDetailDTO.Inventory.Specification;
                    // Copies every dynamic field of the select row, including the freeItem names,
                    // SourceData and the rule plan, onto the data detail.
                    tempDataDetailDTO.DynamicPropertyKeys.AddRange(item.DynamicPropertyKeys);
                    tempDataDetailDTO.DynamicPropertyValues.AddRange(item.DynamicPropertyValues);
                    tempDataDetailDTO.SetDynamicFieldValue("IsNeedGetPrice", true);
                    tempDataDetailDTO.SetDynamicFieldValue("SourceData", item.GetDynamicFieldValue("SourceData"));
                    if (tempDataDetailDTO.Inventory != null)
                    {
                        if (tempDataDetailDTO.Inventory == null || tempDataDetailDTO.Inventory.DriverPieceUnit != null)
                        {
                            // Base-unit path: driver piece unit _01, or _02 whose sale unit is the
                            // main or single unit, or _03 whose stock unit is. Logistics statuses
                            // not handled below leave IdUnit and PieceQuantity unset, but the
                            // detail is still added.
                            if (tempDataDetailDTO.Inventory != null && tempDataDetailDTO.Inventory.DriverPieceUnit != null &&
                                 (tempDataDetailDTO.Inventory.DriverPieceUnit.Id == inventoryDriverPieceUnit_01.Id ||
                                 (tempDataDetailDTO.Inventory.DriverPieceUnit.Id == inventoryDriverPieceUnit_02.Id &&
                                 (tempDataDetailDTO.Inventory.UnitBySale.IsMainUnit || tempDataDetailDTO.Inventory.UnitBySale.IsSingleUnit)) ||
                                 (tempDataDetailDTO.Inventory.DriverPieceUnit.Id == inventoryDriverPieceUnit_03.Id &&
                                 (tempDataDetailDTO.Inventory.UnitByStock.IsMainUnit || tempDataDetailDTO.Inventory.UnitByStock.IsSingleUnit))))
                            {

                                #region 产品主计量
                                if (tempDataDetailDTO.LogisticsStatus.Id == WLOperateHelper.WL_PartSigned.Id ||
                                    tempDataDetailDTO.LogisticsStatus.Id == WLOperateHelper.WL_Signed.Id ||
                                    tempDataDetailDTO.LogisticsStatus.Id == WLOperateHelper.WL_ReturnedToWarehouse.Id)
                                {
                                    tempDataDetailDTO.IdUnit = item.SignedBaseIdUnit;
                                    tempDataDetailDTO.Unit = item.SignedBaseUnit;
                                    // Piece quantity is signed times the signed multiplier plus
                                    // unsigned times the abnormal multiplier, with nulls as zero.
                                    // For example signed 10, unsigned 2 and multipliers 1 and 0.5
                                    // give 10 + 1 = 11.
                                    tempDataDetailDTO.PieceQuantity = (item.SignedBaseQuantity == null ? decimal.Zero : (decimal)item.SignedBaseQuantity) * ruleSettingDTO.SignedQuantityMultiplier +
                                                                      (item.UnSignedBaseQuantity == null ? decimal.Zero : (decimal)item.UnSignedBaseQuantity) * ruleSettingDTO.AbnormalSignedQuantityMultiplier;
                                    tempDataDetailDTO.SetFieldValue("SignedQuantity", item.SignedBaseQuantity == null ? decimal.Zero : (decimal)item.SignedBaseQuantity);
                                    tempDataDetailDTO.SetFieldValue("AbnormalSignedQuantity", item.UnSignedBaseQuantity == null ? decimal.Zero : (decimal)item.UnSignedBaseQuantity);
                                }
                                else if (tempDataDetailDTO.LogisticsStatus.Id == WLOperateHelper.WL_NextDistRibution.Id
                                          || tempDataDetailDTO.LogisticsStatus.Id == WLOperateHelper.WL_Rejection.Id)
                                {
                                    // Same formula, but the unsigned base unit is the one
                                    // recorded, since the signed base values were cleared for
                                    // these statuses.
                                    tempDataDetailDTO.IdUnit = item.UnSignedBaseIdUnit;
                                    tempDataDetailDTO.Unit = item.UnSignedBaseUnit;
                                    tempDataDetailDTO.PieceQuantity = (item.SignedBaseQuantity == null ? decimal.Zero : (decimal)item.SignedBaseQuantity) * ruleSettingDTO.SignedQuantityMultiplier +
                                                                      (item.UnSignedBaseQuantity == null ? decimal.Zero : (decimal)item.UnSignedBaseQuantity) * ruleSettingDTO.AbnormalSignedQuantityMultiplier;
                                    tempDataDetailDTO.SetFieldValue("SignedQuantity", item.SignedBaseQuantity == null ? decimal.Zero : (decimal)item.SignedBaseQuantity);
                                    tempDataDetailDTO.SetFieldValue("AbnormalSignedQuantity", item.UnSignedBaseQuantity == null ? decimal.Zero : (decimal)item.UnSignedBaseQuantity);
                                }

                                // Both unit markers point to the one unit, since the signed and
                                // abnormal amounts share this single line.
                                tempDataDetailDTO.SetDynamicFieldValue("PieceworkUomId", tempDataDetailDTO.IdUnit);
                                tempDataDetailDTO.SetDynamicFieldValue("AbnormalPieceworkUomId", tempDataDetailDTO.IdUnit);
                                SetPieceQuantityTypeAndCountWeight(tempDataDetailDTO, ruleSettingDTO);

                                #endregion
                            }
                            else if (tempDataDetailDTO.Inventory != null && tempDataDetailDTO.Inventory.DriverPieceUnit != null &&
                                 tempDataDetailDTO.Inventory.DriverPieceUnit.Id != inventoryDriverPieceUnit_01.Id
                                )
                            {
                                if ((tempDataDetailDTO.Inventory.DriverPieceUnit.Id == inventoryDriverPieceUnit_02.Id && !tempDataDetailDTO.Inventory.UnitBySale.IsMainUnit) ||
                                    (tempDataDetailDTO.Inventory.DriverPieceUnit.Id == inventoryDriverPieceUnit_03.Id && !tempDataDetailDTO.Inventory.UnitByStock.IsMainUnit))
                                {
                                    AA.DTO.UnitDTO idUnit = null;
                                    if (tempDataDetailDTO.Inventory.DriverPieceUnit.Id == inventoryDriverPieceUnit_02.Id)
                                    {
                                        idUnit = tempDataDetailDTO.Inventory.UnitBySale;
                                    }
                                    else if (tempDataDetailDTO.Inventory.DriverPieceUnit.Id == inventoryDriverPieceUnit_03.Id)
                                    {
                                        idUnit = tempDataDetailDTO.Inventory.UnitByStock;
                                    }

                                    // Fully signed or returned rows: if the signed aux unit is the
                                    // piece unit, the aux quantities are used, otherwise the unit
                                    // 1 quantities, with unit 1 looked up.
                                    if (tempDataDetailDTO.LogisticsStatus.Id == WLOperateHelper.WL_Signed.Id ||
                                        tempDataDetailDTO.LogisticsStatus.Id == WLOperateHelper.WL_ReturnedToWarehouse.Id)
                                    {
                                        if (idUnit.ID.ToString() == Convert.ToString(item.SignedAuxIdUnit))
                                        {
                                            tempDataDetailDTO.IdUnit = item.SignedAuxIdUnit;
                                            tempDataDetailDTO.Unit = item.SignedAuxUnit;
                                            tempDataDetailDTO.PieceQuantity = (item.SignedAuxQuantity == null ? decimal.Zero : (decimal)item.SignedAuxQuantity) * ruleSettingDTO.SignedQuantityMultiplier +
                                                                              (item.UnSignedAuxQuantity == null ? decimal.Zero : (decimal)item.UnSignedAuxQuantity) * ruleSettingDTO.AbnormalSignedQuantityMultiplier;
                                            tempDataDetailDTO.SetFieldValue("SignedQuantity", item.SignedAuxQuantity == null ? decimal.Zero : (decimal)item.SignedAuxQuantity);
                                            tempDataDetailDTO.SetFieldValue("AbnormalSignedQuantity", item.UnSignedAuxQuantity == null ? decimal.Zero : (decimal)item.UnSignedAuxQuantity);
                                            SetPieceQuantityTypeAndCountWeight(tempDataDetailDTO, ruleSettingDTO);
                                        }
                                        else
                                        {
                                            tempDataDetailDTO.IdUnit = item.SignedIdUnit1;
                                            tempDataDetailDTO.Unit = GetUnitDTO(tempDataDetailDTO.IdUnit);
                                            tempDataDetailDTO.PieceQuantity = (item.SignedQuantity1 == null ? decimal.Zero : (decimal)item.SignedQuantity1) * ruleSettingDTO.SignedQuantityMultiplier +
                                                                              (item.UnSignedQuantity1 == null ? decimal.Zero : (decimal)item.UnSignedQuantity1) * ruleSettingDTO.AbnormalSignedQuantityMultiplier;
                                            tempDataDetailDTO.SetFieldValue("SignedQuantity", item.SignedQuantity1 == null ? decimal.Zero : (decimal)item.SignedQuantity1);
                                            tempDataDetailDTO.SetFieldValue("AbnormalSignedQuantity", item.UnSignedQuantity1 == null ? decimal.Zero : (decimal)item.UnSignedQuantity1);
                                            SetPieceQuantityTypeAndCountWeight(tempDataDetailDTO, ruleSettingDTO);
                                        }
                                        tempDataDetailDTO.SetDynamicFieldValue("PieceworkUomId", tempDataDetailDTO.IdUnit);
                                        tempDataDetailDTO.SetDynamicFieldValue("AbnormalPieceworkUomId", tempDataDetailDTO.IdUnit);
                                    }
                                    else if (tempDataDetailDTO.LogisticsStatus.Id == WLOperateHelper.WL_NextDistRibution.Id
                                              || tempDataDetailDTO.LogisticsStatus.Id == WLOperateHelper.WL_Rejection.Id)
                                    {
                                        // Next-distribution and rejection rows compare the
                                        // unsigned aux unit instead, but the formula still adds
                                        // both the signed and the unsigned quantities.
                                        if (idUnit.ID.ToString() == Convert.ToString(item.UnSignedAuxIdUnit))
                                        {
                                            tempDataDetailDTO.IdUnit = item.UnSignedAuxIdUnit;
                                            tempDataDetailDTO.Unit = item.UnSignedAuxUnit;
                                            tempDataDetailDTO.PieceQuantity = (item.SignedAuxQuantity == null ? decimal.Zero : (decimal)item.SignedAuxQuantity) * ruleSettingDTO.SignedQuantityMultiplier +
                                                                              (item.UnSignedAuxQuantity == null ? decimal.Zero : (decimal)item.UnSignedAuxQuantity) * ruleSettingDTO.AbnormalSignedQuantityMultiplier;
                                            tempDataDetailDTO.SetFieldValue("SignedQuantity", item.SignedAuxQuantity == null ? decimal.Zero : (decimal)item.SignedAuxQuantity);
                                            tempDataDetailDTO.SetFieldValue("AbnormalSignedQuantity", item.UnSignedAuxQuantity == null ? decimal.Zero : (decimal)item.UnSignedAuxQuantity);
                                            SetPieceQuantityTypeAndCountWeight(tempDataDetailDTO, ruleSettingDTO);
                                        }
                                        else
                                        {
                                            tempDataDetailDTO.IdUnit = item.UnSignedIdUnit1;
                                            tempDataDetailDTO.Unit = GetUnitDTO(tempDataDetailDTO.IdUnit);
                                            tempDataDetailDTO.PieceQuantity = (item.SignedQuantity1 == null ? decimal.Zero : (decimal)item.SignedQuantity1) * ruleSettingDTO.SignedQuantityMultiplier +
                                                                              (item.UnSignedQuantity1 == null ? decimal.Zero : (decimal)item.UnSignedQuantity1) * ruleSettingDTO.AbnormalSignedQuantityMultiplier;
                                            tempDataDetailDTO.SetFieldValue("SignedQuantity", item.SignedQuantity1 == null ? decimal.Zero : (decimal)item.SignedQuantity1);
                                            tempDataDetailDTO.SetFieldValue("AbnormalSignedQuantity", item.UnSignedQuantity1 == null ? decimal.Zero : (decimal)item.UnSignedQuantity1);
                                            SetPieceQuantityTypeAndCountWeight(tempDataDetailDTO, ruleSettingDTO);
                                        }
                                        tempDataDetailDTO.SetDynamicFieldValue("PieceworkUomId", tempDataDetailDTO.IdUnit);
                                        tempDataDetailDTO.SetDynamicFieldValue("AbnormalPieceworkUomId", tempDataDetailDTO.IdUnit);
                                    }
                                    else if (tempDataDetailDTO.LogisticsStatus.Id == WLOperateHelper.WL_PartSigned.Id)
                                    {
                                        // Part-signed rows try a single line first: the aux unit
                                        // is used if signed and unsigned share it, or only the
                                        // signed side has one, and it is the piece unit; after
                                        // that, unit 1 is used if the two sides share it.
                                        if ((item.SignedAuxIdUnit != null && item.UnSignedAuxIdUnit == null) ||
                                            (item.UnSignedAuxIdUnit != null && Convert.ToString(item.SignedAuxIdUnit) == item.UnSignedAuxIdUnit.ToString()))
                                        {
                                            if (idUnit.ID.ToString() == item.SignedAuxIdUnit.ToString())
                                            {
                                                tempDataDetailDTO.IdUnit = item.SignedAuxIdUnit;
                                                tempDataDetailDTO.Unit = item.SignedAuxUnit;
                                                tempDataDetailDTO.PieceQuantity = (item.SignedAuxQuantity == null ? decimal.Zero : (decimal)item.SignedAuxQuantity) * ruleSettingDTO.SignedQuantityMultiplier +
                                                                                  (item.UnSignedAuxQuantity == null ? decimal.Zero : (decimal)item.UnSignedAuxQuantity) * ruleSettingDTO.AbnormalSignedQuantityMultiplier;
                                                tempDataDetailDTO.SetFieldValue("SignedQuantity", item.SignedAuxQuantity == null ? decimal.Zero : (decimal)item.SignedAuxQuantity);
                                                tempDataDetailDTO.SetFieldValue("AbnormalSignedQuantity", item.UnSignedAuxQuantity == null ? decimal.Zero : (decimal)item.UnSignedAuxQuantity);
                                                SetPieceQuantityTypeAndCountWeight(tempDataDetailDTO, ruleSettingDTO);

                                                tempDataDetailDTO.SetDynamicFieldValue("PieceworkUomId", tempDataDetailDTO.IdUnit);
                                                tempDataDetailDTO.SetDynamicFieldValue("AbnormalPieceworkUomId", tempDataDetailDTO.IdUnit);
                                            }
                                            else if ((item.SignedIdUnit1 != null && item.UnSignedIdUnit1 == null) ||
                                                     (item.UnSignedIdUnit1 != null && item.SignedIdUnit1.ToString() == item.UnSignedIdUnit1.ToString()))
                                            {
                                                tempDataDetailDTO.IdUnit = item.SignedIdUnit1;
                                                tempDataDetailDTO.Unit = GetUnitDTO(tempDataDetailDTO.IdUnit);
                                                tempDataDetailDTO.PieceQuantity = (item.SignedQuantity1 == null ? decimal.Zero : (decimal)item.SignedQuantity1) * ruleSettingDTO.SignedQuantityMultiplier +
                                                                                  (item.UnSignedQuantity1 == null ? decimal.Zero : (decimal)item.UnSignedQuantity1) * ruleSettingDTO.AbnormalSignedQuantityMultiplier;
                                                tempDataDetailDTO.SetFieldValue("SignedQuantity", item.SignedQuantity1 == null ? decimal.Zero : (decimal)item.SignedQuantity1);
                                                tempDataDetailDTO.SetFieldValue("AbnormalSignedQuantity", item.UnSignedQuantity1 == null ? decimal.Zero : (decimal)item.UnSignedQuantity1);
                                                SetPieceQuantityTypeAndCountWeight(tempDataDetailDTO, ruleSettingDTO);

                                                tempDataDetailDTO.SetDynamicFieldValue("PieceworkUomId", tempDataDetailDTO.IdUnit);
                                                tempDataDetailDTO.SetDynamicFieldValue("AbnormalPieceworkUomId", tempDataDetailDTO.IdUnit);
                                            }
                                            else
                                            {
                                                // The units differ, so the row splits: the clone
                                                // keeps every field set so far and becomes the
                                                // abnormal line, and the original becomes the
                                                // signed-only line. For example signed 8 at
                                                // multiplier 1 and unsigned 2 at 0.5 give lines of 8
                                                // and 1.
                                                abnormalDataDetailDTO = tempDataDetailDTO.Clone() as LogisticsPieceWageSettleVoucherDataDetailDTO;


                                                tempDataDetailDTO.IdUnit = item.SignedIdUnit1;
                                                tempDataDetailDTO.Unit = GetUnitDTO(tempDataDetailDTO.IdUnit);
                                                tempDataDetailDTO.PieceQuantity = (item.SignedQuantity1 == null ? decimal.Zero : (decimal)item.SignedQuantity1) * ruleSettingDTO.SignedQuantityMultiplier;
                                                tempDataDetailDTO.SetFieldValue("SignedQuantity", item.SignedQuantity1 == null ? decimal.Zero : (decimal)item.SignedQuantity1);
                                                tempDataDetailDTO.SetDynamicFieldValue("PieceworkUomId", tempDataDetailDTO.IdUnit);
                                                // Type and formula text are set per line here, not
                                                // through SetPieceQuantityTypeAndCountWeight,
                                                // because each line holds one side only; a zero
                                                // multiplier leaves them unset on that line.
                                                if (ruleSettingDTO.SignedQuantityMultiplier != decimal.Zero)
                                                {
                                                    tempDataDetailDTO.PieceQuantityType = WL_PieceQuantityType_01;
                                                    tempDataDetailDTO.CountWeight = string.Format("签收数量*{0:0.####}",
                                                                                     ruleSettingDTO.SignedQuantityMultiplier);
                                                }

                                                abnormalDataDetailDTO.IdUnit = item.UnSignedIdUnit1;
                                                abnormalDataDetailDTO.Unit = GetUnitDTO(abnormalDataDetailDTO.IdUnit);
                                                abnormalDataDetailDTO.PieceQuantity = (item.UnSignedQuantity1 == null ? decimal.Zero : (decimal)item.UnSignedQuantity1) * ruleSettingDTO.AbnormalSignedQuantityMultiplier;
                                                tempDataDetailDTO.SetFieldValue("AbnormalSignedQuantity", item.UnSignedQuantity1 == null ? decimal.Zero : (decimal)item.UnSignedQuantity1);
                                                tempDataDetailDTO.SetDynamicFieldValue("AbnormalPieceworkUomId", abnormalDataDetailDTO.IdUnit);
                                                if (ruleSettingDTO.AbnormalSignedQuantityMultiplier != decimal.Zero)
                                                {
                                                    abnormalDataDetailDTO.PieceQuantityType = WL_PieceQuantityType_02;
                                                    abnormalDataDetailDTO.CountWeight = string.Format("异常签收数量*{0:0.####}",
                                                                                     ruleSettingDTO.AbnormalSignedQuantityMultiplier);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // The signed and unsigned aux units differ, so the row
                                            // always splits; each side then takes its aux unit if
                                            // that is the piece unit, otherwise its unit 1.
                                            abnormalDataDetailDTO = tempDataDetailDTO.Clone() as LogisticsPieceWageSettleVoucherDataDetailDTO;

                                            if (idUnit.ID.ToString() == Convert.ToString(item.SignedAuxIdUnit))
                                            {
                                                tempDataDetailDTO.IdUnit = item.SignedAuxIdUnit;
                                                tempDataDetailDTO.Unit = item.SignedAuxUnit;
                                                tempDataDetailDTO.PieceQuantity = (item.SignedAuxQuantity == null ? decimal.Zero : (decimal)item.SignedAuxQuantity) * ruleSettingDTO.SignedQuantityMultiplier;
                                                tempDataDetailDTO.SetFieldValue("SignedQuantity", item.SignedAuxQuantity == null ? decimal.Zero : (decimal)item.SignedAuxQuantity);
                                            }
                                            else
                                            {
                                                tempDataDetailDTO.IdUnit = item.SignedIdUnit1;
                                                tempDataDetailDTO.Unit = GetUnitDTO(tempDataDetailDTO.IdUnit);
                                                tempDataDetailDTO.PieceQuantity = (item.SignedQuantity1 == null ? decimal.Zero : (decimal)item.SignedQuantity1) * ruleSettingDTO.SignedQuantityMultiplier;
                                                tempDataDetailDTO.SetFieldValue("SignedQuantity", item.SignedQuantity1 == null ? decimal.Zero : (decimal)item.SignedQuantity1);
                                            }
                                            tempDataDetailDTO.SetDynamicFieldValue("PieceworkUomId", tempDataDetailDTO.IdUnit);
                                            if (ruleSettingDTO.SignedQuantityMultiplier != decimal.Zero)
                                            {
                                                tempDataDetailDTO.PieceQuantityType = WL_PieceQuantityType_01;
                                                tempDataDetailDTO.CountWeight = string.Format("签收数量*{0:0.####}",
                                                                                ruleSettingDTO.SignedQuantityMultiplier);
                                            }

                                            if (idUnit.ID.ToString() == Convert.ToString(item.UnSignedAuxIdUnit))
                                            {
                                                abnormalDataDetailDTO.IdUnit = item.UnSignedAuxIdUnit;
                                                abnormalDataDetailDTO.Unit = item.UnSignedAuxUnit;
                                                abnormalDataDetailDTO.PieceQuantity = (item.UnSignedAuxQuantity == null ? decimal.Zero : (decimal)item.UnSignedAuxQuantity) * ruleSettingDTO.AbnormalSignedQuantityMultiplier;
                                                abnormalDataDetailDTO.SetFieldValue("AbnormalSignedQuantity", item.UnSignedAuxQuantity == null ? decimal.Zero : (decimal)item.UnSignedAuxQuantity);
                                            }
                                            else
                                            {
                                                abnormalDataDetailDTO.IdUnit = item.UnSignedIdUnit1;
                                                abnormalDataDetailDTO.Unit = GetUnitDTO(abnormalDataDetailDTO.IdUnit);
                                                abnormalDataDetailDTO.PieceQuantity = (item.UnSignedQuantity1 == null ? decimal.Zero : (decimal)item.UnSignedQuantity1) * ruleSettingDTO.AbnormalSignedQuantityMultiplier;
                                                abnormalDataDetailDTO.SetFieldValue("AbnormalSignedQuantity", item.UnSignedQuantity1 == null ? decimal.Zero : (decimal)item.UnSignedQuantity1);
                                            }
                                            // The signed line records the abnormal line's unit in
                                            // AbnormalPieceworkUomId, which the budget result
                                            // reports alongside PieceworkUomId.
                                            tempDataDetailDTO.SetDynamicFieldValue("AbnormalPieceworkUomId", abnormalDataDetailDTO.IdUnit);
                                            if (ruleSettingDTO.AbnormalSignedQuantityMultiplier != decimal.Zero)
                                            {
                                                abnormalDataDetailDTO.PieceQuantityType = WL_PieceQuantityType_02;
                                                abnormalDataDetailDTO.CountWeight = string.Format("异常签收数量*{0:0.####}",
                                                                                 ruleSettingDTO.AbnormalSignedQuantityMultiplier);
                                            }
                                        }
                                    }

                                }
                            }

                            // Each row with a plan adds its main detail, even when no branch set a
                            // unit or quantity; the abnormal clone follows right after it as a new
                            // record.
                            tempDataDetailDTOList.Add(tempDataDetailDTO);
                            if (abnormalDataDetailDTO != null)
                            {
                                abnormalDataDetailDTO.Status = DTOStatus.New;
                                tempDataDetailDTOList.Add(abnormalDataDetailDTO);
                            }
                        }
                    }
                }

            }
            return tempDataDetailDTOList;
        }

        /// <summary>
        /// 通过数量计算规则设置计算的数量
        /// </summary>
        /// <param name="tempDataDetailDTO"></param>
        /// <param name="ruleSettingDTO"></param>
        private void SetPieceQuantityTypeAndCountWeight(LogisticsPieceWageSettleVoucherDataDetailDTO tempDataDetailDTO, DriverSalaryAccountingRuleSettingDTO ruleSettingDTO)
        {
            // Maps which multipliers are non-zero to a piece quantity type and a readable formula;
            // 0.#### keeps up to four decimals and drops trailing zeros, so 1.5 and 0.25 give
            // 签收数量*1.5 + 异常签收数量*0.25. With both multipliers zero nothing is written.
            if (ruleSettingDTO.SignedQuantityMultiplier != decimal.Zero
                && ruleSettingDTO.AbnormalSignedQuantityMultiplier != decimal.Zero)
            {
                tempDataDetailDTO.PieceQuantityType = WL_PieceQuantityType_03;
                tempDataDetailDTO.CountWeight = string.Format("签收数量*{0:0.####} + 异常签收数量*{1:0.####}",
                                                ruleSettingDTO.SignedQuantityMultiplier, ruleSettingDTO.AbnormalSignedQuantityMultiplier);
            }
            else if (ruleSettingDTO.SignedQuantityMultiplier != decimal.Zero
                    && ruleSettingDTO.AbnormalSignedQuantityMultiplier == decimal.Zero)
            {
                tempDataDetailDTO.PieceQuantityType = WL_PieceQuantityType_01;
                tempDataDetailDTO.CountWeight = string.Format("签收数量*{0:0.####}",
                                                ruleSettingDTO.SignedQuantityMultiplier);
            }
            else if (ruleSettingDTO.SignedQuantityMultiplier == decimal.Zero
                    && ruleSettingDTO.AbnormalSignedQuantityMultiplier != decimal.Zero)
            {
                tempDataDetailDTO.PieceQuantityType = WL_PieceQuantityType_02;
                tempDataDetailDTO.CountWeight = string.Format("异常签收数量*{0:0.####}",
                                                 ruleSettingDTO.AbnormalSignedQuantityMultiplier);
            }
        }

        /// <summary>
        /// 检查Tms拉取数据
        /// </summary>
        /// <param name="needCheckData"></param>
        /// <returns></returns>
        private string CheckTmsSourceDataDetail(List<TmsPieceworkDataDetailEntity> needCheckData)
        {
            string errStr;
            StringBuilder errSB = new StringBuilder();

            // Only rows still NOT_ACCOUNTED are checked, and one fails when productId or
            // employeeId is null or zero. Each failure sets ErrorMsg on the row and adds one line
            // to the returned text, which is empty when all rows pass.
            needCheckData.Where(item => item.salaryAccountingStatusEnum != null &&
                item.salaryAccountingStatusEnum.Trim().ToLower().Equals(tmsSalaryAccountingStatusState_NOTACCOUNTED.ToLower())
                && ((item.productId == null || item.productId == 0)
                || (item.employeeId == null || item.employeeId == 0))
                ).ToList().ForEach(item =>
                {
                    errStr = string.Format("未核算薪资的配送单：{0} 装车明细标识：{1} 无送货产品或无员工,请检查自配送来源单据{2}",
                                 item.code, item.shipmentVehicleDetailId, item.refVoucherCode);
                    item.SetDynamicFieldValue("ErrorMsg", errStr);
                    errSB.AppendLine(errStr);
                });
            return errSB.ToString();
        }

        /// <summary>
        /// 此方法不要去，可能会影响系统性能
        /// </summary>
        /// <param name="dataDetailDTOList"></param>
        private void SetTmsSourceVoucherDataInfo(List<LogisticsPieceWageSettleVoucherDataDetailDTO> dataDetailDTOList)
        {
            // Builds one SELECT per data detail, chosen by its source voucher type code, with
            // IdTMS as a literal key column, and joins them with UNION ALL so one database call
            // serves the whole list.
            string tempSQL = string.Empty;
            StringBuilder stSB = new StringBuilder();

            dataDetailDTOList.ForEach(data =>
            {
                // Codes ST1021, SA03 and SA04 read order codes, business type and timestamps from
                // their own header and line tables by SourceVoucherDetailId; any other code yields
                // a row of nulls carrying only IdTMS.
                switch (data.SourceVoucherType.Code)
                {
                    case "ST1021":
                        tempSQL = string.Format(@"SELECT {0} as IdTMS,b.saleOrderCode as SaleOrderVoucherCode,null as SaleDeliveryVoucherCode,a.idbusitype as IdSourceVoucherBusinessType,bu.name AS SourceVoucherBusinessTypeName,a.ts as SourceVoucherTs,b.ts as SourceVoucherDetailTs FROM ST_RDRecord_b b JOIN ST_RDRecord a ON a.id=b.idRDRecordDTO JOIN AA_BusiType bu ON a.idbusitype=bu.id WHERE b.ID={1}", Convert.ToInt64(data.IdTMS), Convert.ToInt64(data.SourceVoucherDetailId));
                        break;
                    case "SA03":
                        tempSQL = string.Format(@"SELECT {0} as IdTMS,a.code as SaleOrderVoucherCode,null as SaleDeliveryVoucherCode,a.idbusinesstype as IdSourceVoucherBusinessType,bu.name AS SourceVoucherBusinessTypeName,a.ts as SourceVoucherTs,b.ts as SourceVoucherDetailTs FROM SA_SaleOrder_b b JOIN SA_SaleOrder a ON a.id=b.idSaleOrderDTO JOIN AA_BusiType bu ON a.idbusinesstype=bu.id WHERE b.ID={1}", Convert.ToInt64(data.IdTMS), Convert.ToInt64(data.SourceVoucherDetailId));
                        break;
                    case "SA04":
                        tempSQL = string.Format(@"SELECT {0} as IdTMS,b.saleOrderCode as SaleOrderVoucherCode,a.code as SaleDeliveryVoucherCode,a.idbusinesstype as IdSourceVoucherBusinessType,bu.name AS SourceVoucherBusinessTypeName,a.ts as SourceVoucherTs,b.ts as SourceVoucherDetailTs FROM SA_SaleDelivery_b b JOIN SA_SaleDelivery a ON a.id=b.idSaleDeliveryDTO JOIN AA_BusiType bu ON a.idbusinesstype=bu.id WHERE b.ID={1}", Convert.ToInt64(data.IdTMS), Convert.ToInt64(data.SourceVoucherDetailId));
                        break;
                    default:
                        tempSQL = string.Format(@"SELECT {0} as IdTMS,null as SaleOrderVoucherCode,null as SaleDeliveryVoucherCode,NULL AS IdSourceVoucherBusinessType, null SourceVoucherBusinessTypeName, null SourceVoucherTs,null SourceVoucherDetailTs", Convert.ToInt64(data.IdTMS));
                        break;
                }

                stSB.AppendLine(tempSQL);
                stSB.Append(" UNION ALL ");
            });

            var db = DBSessionFactory.getDBSession();

            // The trailing UNION ALL separator is cut off before the query runs.
            DataTable dbResult = db.findDataTable(stSB.ToString().Substring(0, stSB.Length - " UNION ALL ".Length));
            dataDetailDTOList.ForEach(data =>
            {
                // Each detail takes the first result row whose IdTMS equals its own and copies the
                // codes and the business type; ToString turns database nulls into empty strings.
                DataRow rowData = dbResult.Select(string.Format("IdTMS={0}", data.IdTMS))[0];
                if (rowData != null)
                {
                    data.SaleOrderVoucherCode = rowData["SaleOrderVoucherCode"].ToString();
                    data.SaleDeliveryVoucherCode = rowData["SaleDeliveryVoucherCode"].ToString();
                    data.IdSourceVoucherBusinessType = rowData["IdSourceVoucherBusinessType"].ToString();
                    data.SourceVoucherBusinessType = new AA.DTO.BusiTypeDTO()
                    {
                        ID = data.IdSourceVoucherBusinessType,
                        Name = rowData["SourceVoucherBusinessTypeName"].ToString()
                    };
                }
            });
        }

        /// <summary>
        /// 依据人员ID返回NakedDataObject
        /// </summary>
        /// <param name="dtoID"></param>
        /// <returns></returns>
        private PersonDTO GetPersonDTO(object dtoID)
        {
            // Check-then-fetch memo: the first call for an ID calls the service and stores the
            // result, null included, and later calls return the stored value.
            PersonDTO dto = null;
            if (personDics.ContainsKey(dtoID))
            {
                dto = personDics[dtoID];
            }
            else
            {
                dto = personService.FindById(dtoID);
                personDics.Add(dtoID, dto);
            }

            return dto;
        }
        /// <summary>
        /// 依据车辆ID返回NakedDataObject
        /// </summary>
        /// <param name="dtoID"></param>
        /// <returns></returns>
        private TruckDTO GetCarDTO(object dtoID)
        {
            // Same memo scheme as GetPersonDTO, for trucks; callers only pass a non-null vehicle
            // ID.
            TruckDTO dto = null;
            if (truckDics.ContainsKey(dtoID))
            {
                dto = truckDics[dtoID];
            }
            else
            {
                dto = truckService.FindById(dtoID);
                truckDics.Add(dtoID, dto);
            }

            return dto;
        }
        /// <summary>
        /// 依据往来单位ID返回NakedDataObject
        /// </summary>
        /// <param name="dtoID"></param>
        /// <returns></returns>
        private PartnerDTO GetPartnerDTO(object dtoID)
        {
            // Same memo scheme, for partners; callers only pass a non-null customer ID.
            PartnerDTO dto = null;
            if (partnerDTODics.ContainsKey(dtoID))
            {
                dto = partnerDTODics[dtoID];
            }
            else
            {
                dto = partnerService.FindById(dtoID);
                partnerDTODics.Add(dtoID, dto);
            }

            return dto;
        }

        /// <summary>
        /// 依据产品ID返回NakedDataObject
        /// </summary>
        /// <param name="dtoID"></param>
        /// <returns></returns>
        private InventoryDTO GetInventoryDTO(object dtoID)
        {
            // Same memo scheme, for inventories; a stored null makes every later row with that
            // product skip at once.
            InventoryDTO dto = null;
            if (inventoryDics.ContainsKey(dtoID))
            {
                dto = inventoryDics[dtoID];
            }
            else
            {
                dto = inventoryService.FindById(dtoID);
                inventoryDics.Add(dtoID, dto);
            }

            return dto;
        }

        /// <summary>
        /// 依据计量单位ID返回NakedDataObject
        /// </summary>
        /// <param name="dtoID"></param>
        /// <returns></returns>
        private AA.DTO.UnitDTO GetUnitDTO(object dtoID)
        {
            // Same memo scheme, for units; base, aux and unit 1 lookups all share this one
            // dictionary.
            AA.DTO.UnitDTO dto = null;
            if (unitDics.ContainsKey(dtoID))
            {
                dto = unitDics[dtoID];
            }
            else
            {
                dto = unitService.FindById(dtoID);
                unitDics.Add(dtoID, dto);
            }

            return dto;
        }

        /// <summary>
        /// 反射获取 dto对象 属性名 添加之list
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private static IList<string> GetObjFields(object obj)
        {
            // Lists public instance fields only; properties are not included.
            Type classType = obj.GetType();
            IList<string> fieldNames = new List<string>();

            var realFields = classType.GetFields(BindingFlags.Instance | BindingFlags.Public);
            foreach (var item in realFields)
            {
                fieldNames.Add(item.Name);
            }
            return fieldNames;
        }

        /// <summary>
        /// 反射获取 dto对象 Fields 值 添加之list
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private static IList<string> GetObjValue(object obj)
        {
            // Values of public instance fields as strings; null values are skipped, so this list
            // can be shorter than the GetObjFields list and positions need not line up.
            Type classType = obj.GetType();
            IList<string> fieldNamesValue = new List<string>();

            var realFields = classType.GetFields(BindingFlags.Instance | BindingFlags.Public);

            foreach (var item in realFields)
            {
                Type fieldType = item.FieldType;
                var tempValue = item.GetValue(obj);
                if (tempValue != null)
                    fieldNamesValue.Add(tempValue.ToString());
            }
            return fieldNamesValue;
        }



        #endregion
    }
}
