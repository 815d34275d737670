/*
 * Records project (times-card) storage vouchers for members, audits them and consumes their card
 * times. Standard create, update, delete, find and audit overrides sit on the voucher base class.
 * Auditing writes times-card detail, member integral and a prepayment record; unauditing reverses
 * the integral and deletes the prepayment. SaveByPost handles externally posted vouchers in a
 * fixed order: PrepareData, Check (PreCreate validation), NormalPay charging the settlement lines,
 * then CreateProjectStorage, which creates and auto-audits before the transaction commits. On
 * failure it refunds the lines already charged and rolls back. ConsumeByPost turns package usage
 * into retail vouchers, subtracts times and commits; every path writes rows to
 * ME_ProjectStorage_Logs.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;
using Ufida.T.ME.DTO;
using Ufida.T.ME.BE;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.BAP.BusinessApplication.DataAuth;
using Ufida.T.AA.DTO;
using System.Text.RegularExpressions;
using Ufida.T.ME.DTO.MemberMBDTO;
using Ufida.T.ME.BE.Util;
using System.IO;
using Ufida.T.DR.Base;
using Ufida.T.AA.DR.Interface;
using Ufida.T.AA.Interface;
using Ufida.T.ME.Interface;
using Ufida.T.AA.DR.Util;
using Ufida.T.AA.DR.DTO;
using System.Diagnostics;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.RE.Interface;
using Ufida.T.RE.DTO;
using Ufida.T.SCM.Base;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.AccountOption.Interface;
using WxPayAPI;
using System.Security.Cryptography;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Privilege;
using Ufida.T.PR.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Util;
using Ufida.T.ARAP.Interface;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.Interface;

namespace Ufida.T.ME.BP
{
    using DTO = Ufida.T.EAP.Domains.DTO;
	/// <summary>
	/// Business process for ProjectStorage vouchers. The generic base class supplies Be and the
	/// default find, paging, audit and unaudit behaviour that the overrides below extend.
	/// </summary>
	public class ProjectStorageBP:BusinessVoucherBpBase<ProjectStorage, ProjectStorageVoucherDTO>
	{
         /// <summary>
         /// Service proxies resolved once when the BP is constructed and shared by all methods. The
         /// voucher-type service issues and releases codes for voucher type "ME27" in Create,
         /// Update, Delete, PrepareData and CreateProjectStorage.
         /// </summary>
         IVoucherTypeService voucherTypeSrv = ServiceFactory.getService<IVoucherTypeService>();
         IMemberType memberTypeService = ServiceFactory.getService<IMemberType>();
         IServiceProject serviceProject = ServiceFactory.getService<IServiceProject>();
         IMember memberService = ServiceFactory.getService<IMember>();
         IInventoryService inventoryService = ServiceFactory.getService<IInventoryService>();
         IUserService us = ServiceFactory.getService<IUserService>();
         IEnumService enumService = ServiceFactory.getService<IEnumService>();
         IPersonService personService = ServiceFactory.getService<IPersonService>();
         IAccountOptionService optionService = ServiceFactory.getService<IAccountOptionService>();
         readonly Ufida.T.ME.Interface.IMemberIntegral memberIntegralService = ServiceFactory.getService<Ufida.T.ME.Interface.IMemberIntegral>();
		
        #region  增删改档案页面FindById
        /// <summary>
        /// 查找方法
        /// </summary>
        public override ProjectStorageVoucherDTO FindById(object id)
        {
            // Two-stage lookup. A null result from the base find is reported as a concurrency
            // error. Otherwise the record is counted again with the ME/ME27 data-permission SQL
            // appended, so a voucher that exists but is outside the user's data scope raises
            // "PR_UA_00011" instead of being returned.
            ProjectStorageVoucherDTO dto = base.FindById(id);
            if (dto == null)
            {
                throw new Ufida.T.EAP.ErrorInfo.BusinessException("BAP_ConcurrencyException");
            }
            else
            {
                var newDTOPersister = new NewDTOPersister();
                // The id is quoted and escaped into an OQL equality; the count below uses a
                // freshly reflected ProjectStorageVoucherDTO only as the query template.
                string Oql = typeof(Ufida.T.ME.DTO.ProjectStorageVoucherDTO).Name + ".ID = '" + EscapeSql(id.ToString()) + "'";
                string strDataPromissionSql = new DataAuthSqlBuilder().GetDataAuthSql("ME", "ME27", "findPage");
                Oql = Oql + " and " + strDataPromissionSql;//追加数据权限
                if (int.Parse(newDTOPersister.GetCount((DTO)(typeof(Ufida.T.ME.DTO.ProjectStorageVoucherDTO).Assembly.CreateInstance(typeof(Ufida.T.ME.DTO.ProjectStorageVoucherDTO).FullName) as ProjectStorageVoucherDTO), Oql).ToString()) <= 0)
                {
                    throw new BusinessException("PR_UA_00011");
                }
                else
                {
                    return dto;
                }
            }
        }
        #endregion


        #region  新增时GetInstance
        /// <summary>
        /// 新增获取实例
        /// </summary>
        public override ProjectStorageVoucherDTO GetInstance(object args)
        {
            // New vouchers default to the current user's marketing organisation and to the "00"
            // item of MemberStorageDataSource. Create applies the same default when the client
            // sends no DataSource.
            var StorageDTO = base.GetInstance(args);
            var user = us.GetCurrentUser();
            StorageDTO.MarketingOrgan = user.MarketingOrganDTO;
            StorageDTO.IdMarketingOrgan = user.IdMarketingOrgan;
            StorageDTO.DataSource = enumService.getEnumValue("MemberStorageDataSource", "00");
            return StorageDTO;
        }
        #endregion


        #region  FindPage查询单据列表
        /// <summary>
        /// 查询单据列表
        /// </summary>
        /// <param name="totalCount">totalCount</param>
        /// <param name="totalPage">totalPage</param>
        /// <param name="whereOql">查询条件</param>
        /// <param name="currentPage">currentPage</param>
        /// <param name="pageSize">pageSize</param>
        /// <param name="selectedFields">selectedFields</param>
        /// <param name="aggregateFields">aggregateFields</param>
        /// <returns>UFTable</returns>
        public override UFTable FindPage(out int totalCount, out int totalPage, string whereOql, int currentPage, int pageSize, string selectedFields, string aggregateFields)
        {
            // Plain pass-through to the base list query; kept as an override so the list query can
            // be changed here later.
            return base.FindPage(out totalCount, out totalPage, whereOql, currentPage, pageSize, selectedFields, aggregateFields);
        }
        #endregion


        #region  表头过滤加表体条件
        /// <summary>
        /// 查询单据列表
        /// </summary>
        /// <param name="totalCount">totalCount</param>
        /// <param name="totalPage">totalPage</param>
        /// <param name="whereOql">查询条件</param>
        /// <param name="currentPage">currentPage</param>
        /// <param name="pageSize">pageSize</param>
        /// <param name="selectedFields">selectedFields</param>
        /// <param name="aggregateFields">aggregateFields</param>
        /// <returns>UFTable</returns>
        public override UFTable FindDetailPage(out int totalCount, out int totalPage, string whereOql, int currentPage, int pageSize, string selectedFields, string aggregateFields)
        {
            // Detail paging queries through a new ProjectStorage business entity instead of the
            // base detail query, so header filters can carry body conditions.
            return new Ufida.T.ME.BE.ProjectStorage().FindPage(out totalCount, out totalPage, whereOql, currentPage, pageSize, selectedFields, aggregateFields);
        }
        #endregion

        #region  增删改档案页面Create
        /// <summary>
        /// Order matters. The marketing organisation and DataSource are filled before PrepareData,
        /// because PrepareData copies DataSource onto each settlement line. Points are calculated
        /// before Be.Create so they are saved with the voucher. Only after the insert is the code
        /// marked in use for "ME27".
        /// </summary>
        public override void Create(ProjectStorageVoucherDTO dto)
        {
            Stopwatch watch = new Stopwatch();
            watch.Start();
            AddMarketingOrgan(dto);
            if (dto.DataSource == null)  //如果前端没有传来DataSource则设置为00
            {
                IEnumService enumSrv = ServiceFactory.getService<IEnumService>();
                Ufida.T.EAP.Domains.EnumItem emunSrc = enumSrv.getEnumValue("MemberStorageDataSource", "00");
                dto.DataSource = emunSrc;
            }
            PrepareData(dto);
            //计算本次积分
            CalculateIntegral(dto);
            Be.Create(dto);
            ProjectStorageLogs(dto, "add");
            voucherTypeSrv.DoCodeConcurrent("ME27", dto); //释放编码
            LogPerformance.Info("ProjectStorageBP.Create", watch);
        }
        //15023批导特殊处理
        private void AddMarketingOrgan(ProjectStorageVoucherDTO dto)
        {
            // When an organisation id is already set, the full organisation is reloaded from that
            // id. Otherwise the current user's organisation is used if there is one; if neither
            // exists, both fields stay as received.
            IMarketingOrganService marketingOrganService = ServiceFactory.getService<IMarketingOrganService>();
            IUserService UserService = ServiceFactory.getService<IUserService>();
            if (dto.IdMarketingOrgan != null)
            {
                var marketingOrgan = marketingOrganService.FindById(dto.IdMarketingOrgan);
                dto.MarketingOrgan = marketingOrgan;
            }
            else
            {
                var user = UserService.GetCurrentUser();
                if (user != null)
                {
                    var marketingOrgan = user.MarketingOrganDTO;
                    if (marketingOrgan != null)
                    {
                        dto.IdMarketingOrgan = marketingOrgan.ID;
                        dto.MarketingOrgan = marketingOrgan;
                    }

                }
            }
        }
        #endregion
        #region  增删改档案页面Update
        /// <summary>
        /// Update runs the voucher-date check and the reference sync, then recalculates Points from
        /// the current details so the stored integral matches the edited lines before Be.Update.
        /// </summary>
        public override void Update(ProjectStorageVoucherDTO dto)
        {
            dto.GetDynamicFieldValue("__old_dto__");
            //检查单据有效期
            ValidateHelper.CheckVoucherDate(dto);
            SyncReferenceHelper.SyncReferenceProperty(dto);

            CalculateIntegral(dto); //计算本次积分

            Be.Update(dto);
            voucherTypeSrv.DoCodeConcurrent("ME27", dto);
        }
        #endregion
        #region  增删改档案页面Deleted
        /// <summary>
        /// The voucher is deleted first and its code handed back through DoBreakNumberCode, so the
        /// number can be reused only after the row is gone.
        /// </summary>
        public override void Delete(ProjectStorageVoucherDTO dto)
        {
            Be.Delete(dto);
            voucherTypeSrv.DoBreakNumberCode("ME27", dto);//释放编码
        }
        #endregion

        #region 单据审核
        /// <summary>
        /// 判断单据Id是否能审核
        /// </summary>
        private bool IsCanAudit(int ProjectStorageId)
        {
            IServiceObject serviceObj = ServiceFactory.getService();
            // The id is formatted directly into a NOLOCK existence query. Any non-empty scalar
            // result means the voucher row still exists; a missing row yields null, which
            // Convert.ToString turns into an empty string and so false.
            string sql = string.Format("SELECT id FROM ME_ProjectStorage WITH ( NOLOCK ) WHERE id={0}", ProjectStorageId);
            var value = Convert.ToString(DBSessionFactory.getDBSession().findValue(sql));
            return !string.IsNullOrEmpty(value);
        }
        /// <summary>
        /// 预付款扩展方式储值单审核
        /// </summary>
        /// <param name="dto"></param>
        public override void Audit(ProjectStorageVoucherDTO dto)
        {
            // A voucher that no longer exists is skipped silently. Otherwise the steps run in
            // order: stamp AuditedDate, require the member state check, write times-card detail
            // with TimesCardDetailVoucherType "02", post integral, save the prepayment extension
            // and the multilayer DTO, then run the base audit. A failure at any step stops the
            // later ones.
            int ProjectStorageId = Convert.ToInt32(dto.ID);
            if (!IsCanAudit(ProjectStorageId))              //单据不存在时不审核
            {
                return;
            }
            dto.AuditedDate = DateTime.Now;
            CheckMemberState(dto);
            try
            {
                var timesCardDetail = ServiceFactory.getService<ITimesCardDetail>();
                var verType = ServiceFactory.getService<IEnumService>().getEnumValue("TimesCardDetailVoucherType", "02");
                timesCardDetail.CreateTimesCardDetail(dto.ID, verType);
            }
            catch (Exception e)
            {
                // Any exception from the times-card write-back is rethrown as a BusinessException
                // whose message carries the original message.
                throw new BusinessException("会员档案次卡储值单回写服务发生错误(CreateTimesCardDetail)：" + e.Message);
            }
            //处理积分
            HandleProjectStorageIntegral(dto);


            IArapExtendPrepay iArapExtendPrepay = ServiceFactory.getService<IArapExtendPrepay>();
            var DBSession = DBSessionFactory.getDBSession();
            new Action(() =>
            {
                try
                {
                    // Status is forced to Updated so SaveMultilayer treats the voucher as an
                    // existing record. BusinessExceptions from either save are rewrapped with the
                    // voucher id, detail message and error code, and the original is kept as the
                    // inner exception.
                    dto.Status = DTOStatus.Updated;
                    iArapExtendPrepay.Save(dto);
                    var newDTOPersister = new NewDTOPersister();
                    newDTOPersister.SaveMultilayer(dto);
                }
                catch (BusinessException exp)
                {
                    throw new BusinessException("id为" + dto.ID.ToString() + "的次卡储值单生成收款单发生错误，DetailMessage为：" + exp.DetailMessage + ";ErrorCode为：" + exp.ErrorCode + "ErrorMessage为：" + exp.Message, exp);
                }
            }).Invoke();
            base.Audit(dto);
        }

        /// <summary>
        /// Loads the member without data-permission filtering and compares MemberState.Id
        /// case-insensitively with "1636". Any other state throws ME_MemberStorage_MemberState with
        /// the member's card code. Audit calls this before any write.
        /// </summary>
        public void CheckMemberState(ProjectStorageVoucherDTO dto)
        {
            var memberSrv = ServiceFactory.getService<IMember>();
            Ufida.T.AA.DR.DTO.MemberDTO memberDTO = memberSrv.FindByIdNoAuth(dto.IdMember);
            if (string.Compare(memberDTO.MemberState.Id, "1636", true) != 0)
            {
                throw new Ufida.T.EAP.ErrorInfo.BusinessException("ME_MemberStorage_MemberState", memberDTO.CardCode);
            }
        }

        /// <summary>
        /// 预付款扩展方式储值单反审核
        /// </summary>
        /// <param name="dto"></param>
        public override void Unaudit(ProjectStorageVoucherDTO dto)
        {
            // Reverses in the opposite direction to Audit: first the negative integral entry, then
            // the prepayment record is deleted, and the base unaudit runs last.
            IServiceObject serviceObj = ServiceFactory.getService();

            //作废积分
            HandleProjectStorageIntegral(dto, false);
            IArapExtendPrepay iArapExtendPrepay = ServiceFactory.getService<IArapExtendPrepay>();
            iArapExtendPrepay.Delete(dto);
            base.Unaudit(dto);
        }

        #endregion

        /// <summary>
        /// Reads one scalar and converts it to bool; a conversion or query error is logged to the
        /// member log and rethrown. The session is closed in the finally block whether or not the
        /// query succeeds.
        /// </summary>
        private bool IsEnableProjectStorageForSql(string sql)
        {
            DBSession session = DBSessionFactory.getDBSession();
            bool isEnable = false;
            try
            {
                isEnable = Convert.ToBoolean(session.findValue(sql));
            }
            catch (Exception ex)
            {
                LogContext.MemberLog.Error(ex.Message);
                throw ex;
            }
            finally
            {
                session.close();
            }
            return isEnable;
        }

        #region 微生活会员储值方法
        /// <summary>
        /// 获取会员档案指定的套餐或项目,对应表body1 2
        /// </summary>
        /// <param name="DataSource">数据范围 指定或者有权限</param>
        /// <param name="Condition">查询条件</param>
        /// <returns></returns>
        /// <param name="IdStore">门店Id</param>
        public IList<ServiceProjectPackage> GetServiceProjectPackageAndDetail(DataRangeEnum DataSource,string Condition = null,string IdStore="")
        {
            // Delegates to the business entity; DataSource chooses between the member's assigned
            // packages and the authorised ones, filtered by Condition and store.
            return Be.GetServiceProjectPackageAndDetail(DataSource, Condition, IdStore);
        }

        /// <summary>
        /// 获取会员指定的储值套餐(没有明细),对应表body4
        /// </summary>
        /// <param name="Condition">查询条件</param>
        /// <returns></returns>
        /// <param name="DataSource">数据范围 指定或者有权限</param>
        /// <param name="IdStore">门店Id</param>
        public IList<ServiceProject> GetServiceProject(DataRangeEnum DataSource, string Condition = null,string IdStore="")
        {
            // Same delegation as above for storage packages returned without their project
            // details.
            return Be.GetServiceProject(DataSource, Condition, IdStore);
        }


        /// <summary>
        /// 使用次卡，生成对应的零售单
        /// </summary>
        /// <param name="dto">服务端接受的Json</param>
        /// <returns>如果成功会返回生成零售单的Code</returns>
        public MbSubCardEntity ConsumeByPost(ProjectStorageUseData dto)
        {
            // Consumption flow: validate the member, create one or two retail vouchers from the
            // package usage, subtract the used times per retail id, then commit. Any exception
            // rolls back and is reported in the result instead of being thrown; a
            // BusinessException supplies its resource text.
            MbSubCardEntity result = new MbSubCardEntity();

            try
            {
                ValidateMember(dto.IdMember);
                var DicRetailIDAndTimesCardDTOs = CreateRetail(dto);

                // SubstractTimesById is keyed by retail id, so the RetailDTO keys returned by
                // CreateRetail are re-keyed by their ID with the same times-card lists.
                Dictionary<object, List<Ufida.T.AA.DR.DTO.TimesCardDTO>> dicRetailIDAndTimesCardDTOs = new Dictionary<object, List<Ufida.T.AA.DR.DTO.TimesCardDTO>>();//生成词典，拆分零售单
                DicRetailIDAndTimesCardDTOs.ForEach(t => { dicRetailIDAndTimesCardDTOs.Add(t.Key.ID, t.Value); });
                var timecardsrv = ServiceFactory.getService<ITimesCardDetail>();
                timecardsrv.SubstractTimesById(dicRetailIDAndTimesCardDTOs);
                //提价事物
                ServiceMethodResvol.UserCtrlCommitTrans();

                result.IsSucceed = true;
                // The usage log is written only after the commit succeeds. The returned
                // SubCardList holds the ids of the created retail vouchers.
                result.Data = new { SubCardList = DicRetailIDAndTimesCardDTOs.Select(t => t.Key.ID) };
                ProjectStorageLogs(dto, "use");
            }
            catch (Exception ex)
            {
                result.IsSucceed = false;
                result.ErrorMsg = ex is BusinessException ? (ex as BusinessException).GetResourceValue() : ex.Message;
                ServiceMethodResvol.UserCtrlRollBackTrans();
            }


            return result;
        }
        /// <summary>
        /// 项目储值扣次，检查左侧列表可扣次数够不够（买单，买次库存检查）
        /// </summary>
        /// <param name="dto">服务端接受的Json</param>
        /// <returns>如果成功会返回生成零售单的Code</returns>
        public MbSubCardEntity ServiceProjectInventoryAvailableQuantityCheck(ProjectStorageUseData dto)
        {
            // Dry run of consumption. The same retail DTOs are built but not saved, and their
            // details are merged into a single retail so store inventory availability is checked
            // once per inventory item. IsSucceed is false either when stock is short, with the
            // feedback in Data, or when an exception occurs.
            MbSubCardEntity result = new MbSubCardEntity() { IsSucceed = true };

            try
            {
                ValidateMember(dto.IdMember);
                var DicRetailIDAndTimesCardDTOs = GetRetailDTO(dto);

                AvailableFeedBackEntity feedBackDTO = new AvailableFeedBackEntity() { IsEnough = true };
                Ufida.T.RE.DTO.RetailDTO checkDto = new Ufida.T.RE.DTO.RetailDTO();
                if (DicRetailIDAndTimesCardDTOs.Count > 0)
                {
                    // The first retail is cloned as the header and given an empty detail list. The
                    // merged lines are the original detail objects, so the sums below are added
                    // into the first detail seen for each inventory; the source DTOs are discarded
                    // afterwards.
                    checkDto = DicRetailIDAndTimesCardDTOs.First().Key.Clone() as Ufida.T.RE.DTO.RetailDTO;
                    checkDto.RetailDetails = new List<RetailDetailDTO>();
                    DicRetailIDAndTimesCardDTOs.ForEach(t =>
                    {
                        t.Key.RetailDetails.ForEach(m =>
                        {
                            // Lines are matched on Idinventory compared as strings. The first line
                            // for an inventory is added as is, and later lines add their
                            // quantities and every amount field to it. Example: two lines of 1
                            // unit at 33.33 each merge into 2 units at 66.66.
                            RetailDetailDTO existOne = checkDto.RetailDetails.FirstOrDefault(n => n.Idinventory.ToString() == m.Idinventory.ToString());
                            if (existOne == null)
                            {
                                checkDto.RetailDetails.Add(m);

                            }
                            else
                            {
                                existOne.BookingQuantity = existOne.BookingQuantity + m.BookingQuantity;
                                existOne.Quantity = existOne.Quantity + m.Quantity;
                                existOne.TaxAmount = existOne.TaxAmount + m.TaxAmount; //扣次则扣出原价
                                existOne.RetailAmount = existOne.RetailAmount + m.RetailAmount;
                                existOne.Amount = existOne.Amount + m.Amount;
                                existOne.BookingAmount = existOne.BookingAmount + m.BookingAmount;
                                existOne.AccountAmount = existOne.AccountAmount + m.AccountAmount;
                            }
                        });
                    });


                    // Unit price, discount and tax are recomputed from the merged totals. Price is
                    // the tax-inclusive amount divided by (1 + TaxRate) and by Quantity: TaxAmount
                    // 113, TaxRate 0.13, Quantity 1 gives 100 before SCMFormat.FormatPrice.
                    // DiscountRate is set only when RetailAmount is non-zero.
                    checkDto.RetailDetails.ForEach(t =>
                    {
                        int i = 1;
                        t.Price = SCMFormat.FormatPrice(t.TaxAmount / (i + t.TaxRate) / t.Quantity);   //无税价
                        if (t.RetailAmount != 0)
                        {
                            t.DiscountRate = t.TaxAmount / t.RetailAmount;
                        }
                        t.Tax = t.TaxAmount - t.Amount;

                    });

                }




                // checkDto is always non-null at this point. When no retail was built it is the
                // fresh empty RetailDTO, and that empty retail is still sent to the availability
                // check.
                if (checkDto != null)
                {
                    feedBackDTO = ServiceFactory.getService<INewRetailBaseInfo>().InventoryAvailableQuantityCheck(checkDto);
                }

                if (!feedBackDTO.IsEnough)
                {
                    result.IsSucceed = false;
                    result.Data = feedBackDTO;
                }

            }
            catch (Exception ex)
            {
                result.IsSucceed = false;
                result.ErrorMsg = ex is BusinessException ? (ex as BusinessException).GetResourceValue() : ex.Message;
                ServiceMethodResvol.UserCtrlRollBackTrans();
            }


            return result;
        }

        /// <summary>
        /// Loads the member with permission filtering and lets the member service reject invalid
        /// members; both consume paths and SaveByPost call this before doing anything else.
        /// </summary>
        private void ValidateMember(object memberID)
        {
            var member = memberService.FindById(memberID);
            memberService.ValidateMember(member);
        }

        /// <summary>
        /// 创建零售单
        /// </summary>
        /// <param name="dto">扣次数据</param>
        /// <returns>如果成功返回零售单</returns>
        private Dictionary<Ufida.T.RE.DTO.RetailDTO, List<Ufida.T.AA.DR.DTO.TimesCardDTO>> CreateRetail(ProjectStorageUseData dto)
        {
            try
            {
                Dictionary<Ufida.T.RE.DTO.RetailDTO, List<Ufida.T.AA.DR.DTO.TimesCardDTO>> DicRetailIDAndTimesCardDTOs = new Dictionary<Ufida.T.RE.DTO.RetailDTO, List<Ufida.T.AA.DR.DTO.TimesCardDTO>>();
                var newRetailService = ServiceFactory.getService<INewRetail>();


                // Each prepared retail is saved through CreateRetailForProjectConsume. The saved
                // RetailDTO it returns becomes the key, and the times-card usage list built for
                // that retail is carried over unchanged.
                GetRetailDTO(dto).ForEach(t =>
                {
                    //给零售单添加ID
                    var id = newRetailService.CreateRetailForProjectConsume(t.Key);

                    DicRetailIDAndTimesCardDTOs.Add(id, t.Value);
                });




                return DicRetailIDAndTimesCardDTOs;

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 通过ProjectStorageUseData获取零售单
        /// </summary>
        /// <param name="dto">接受的dto</param>
        /// <returns>零售单</returns>
        private Dictionary<Ufida.T.RE.DTO.RetailDTO, List<Ufida.T.AA.DR.DTO.TimesCardDTO>> GetRetailDTO(ProjectStorageUseData dto)
        {
            // Builds one header template from the store, POS code, current user and member.
            // Limited and unlimited packages each get their own clone, so a request can produce
            // zero, one or two retails. The store must exist, because its marketing organisation
            // is read without a null check.
            IStore storeService = ServiceFactory.getService<IStore>();
            Dictionary<Ufida.T.RE.DTO.RetailDTO, List<Ufida.T.AA.DR.DTO.TimesCardDTO>> DicRetailIDAndTimesCardDTOs = new Dictionary<Ufida.T.RE.DTO.RetailDTO, List<Ufida.T.AA.DR.DTO.TimesCardDTO>>();
            UserDTO userDto = us.GetCurrentUser();
            Ufida.T.RE.DTO.RetailDTO retailDTO = new Ufida.T.RE.DTO.RetailDTO();
            retailDTO.Idstore = dto.IdStore;
            retailDTO.Store = storeService.FindById(dto.IdStore);
            retailDTO.POSCode = dto.PosCode;
            retailDTO.POSName = dto.PosCode;
            retailDTO.IdmarketingOrgan = retailDTO.Store.IdmarketingOrgan;
            retailDTO.DistributionMode = enumService.GetEnumItembyCode("RE_DistributionMode", "01");//销售
            retailDTO.DataSource = enumService.GetEnumItembyCode("DataSource", "16");//微生活
            retailDTO.DeliveryStatus = enumService.GetEnumItembyCode("ReDeliveryStatus", "02");//未发货
            retailDTO.DeliveryDate = DateTime.Now;//当天发货
            retailDTO.ReceiveStatus = enumService.GetEnumItembyCode("RE_ReceiveStatus", "02");//未发货
            var busiType = Ufida.T.SCM.Base.SCMAA.GetBusiTypeByCode("RE90");//门店零售单
            retailDTO.IdbusiType = busiType.ID;//业务类型
            retailDTO.VoucherDate = DateTime.Now;
            retailDTO.UserId = userDto.ID;
            retailDTO.UserCode = userDto.Code;
            retailDTO.UserName = userDto.Name;
            retailDTO.Shift = enumService.GetEnumItembyCode("DR_Shift", "03");//当天
            retailDTO.AuditedTime = DateTime.Now.ToShortTimeString();

            retailDTO.Idmember = dto.IdMember;
            retailDTO.Member = memberService.FindById(dto.IdMember);
            if (retailDTO.Member != null)
            {
                retailDTO.IDMemberType = retailDTO.Member.IdmemberType;
            }

            retailDTO.Status = DTOStatus.New;
            //有限制的次卡
            var LimitPackageInfo = dto.PackageInfo.Where(t => t.PackageIsLimit).ToList();
            // Limited packages go into one retail, which checks remaining times and allocates
            // amount per use.
            if (LimitPackageInfo.Count > 0)
            {
                var retailDTO1 = retailDTO.Clone() as Ufida.T.RE.DTO.RetailDTO;
                var TimesCardIds = GetRetailDetailDTO(retailDTO1, LimitPackageInfo, true);
                DicRetailIDAndTimesCardDTOs.Add(retailDTO1, TimesCardIds);
            }

            //无限制的次卡
            var OverTimsPackageInfo = dto.PackageInfo.Where(t => !t.PackageIsLimit).ToList();
            // Unlimited packages go into a second retail whose lines carry a zero tax-inclusive
            // amount.
            if (OverTimsPackageInfo.Count > 0)
            {
                var CloneTemp = retailDTO.Clone() as Ufida.T.RE.DTO.RetailDTO;
                var TimesCardIds = GetRetailDetailDTO(CloneTemp, OverTimsPackageInfo, false);
                DicRetailIDAndTimesCardDTOs.Add(CloneTemp, TimesCardIds);
            }



            return DicRetailIDAndTimesCardDTOs;
        }

        /// <summary>
        /// 依据 PackageInfo 描述信息填充子表
        /// </summary>
        /// <param name="CloneTemp">零售单</param>
        /// <param name="PackageInfo">深度次卡</param>
        /// <returns>零售单子表</returns>
        private List<TimesCardDTO> GetRetailDetailDTO(Ufida.T.RE.DTO.RetailDTO CloneTemp, List<PackageInfo> PackageInfo, bool PackageIslimited)
        {
            // decDiscountRate stays 1 and also serves as the "1 +" term when removing tax. The i
            // counter runs across every package in this call, so detail codes do not restart per
            // package.
            decimal decDiscountRate = 1;
            List<TimesCardDTO> TimesCardIds = new List<TimesCardDTO>();
            RetailDetailDTO detailDTO = new RetailDetailDTO();
            RetailPaymentDetailDTO paymentDTO = new RetailPaymentDetailDTO();

            // The retail flag is the inverse of the argument: limited packages set "否" and
            // unlimited ones set "是".
            CloneTemp.IsNotlimited = PackageIslimited ? "否" : "是";
            var i = 0;
            foreach (PackageInfo packageInfo in PackageInfo)
            {
                foreach (var b in packageInfo.ProjectInfo)
                {
                    var projectDto = serviceProject.FindById(b.ProjectID);
                    detailDTO = new RetailDetailDTO();
                    i += 1;
                    // Detail codes are zero-padded four-digit sequence numbers starting at zero:
                    // the first project line gets "0000", the second "0001".
                    detailDTO.Code = string.Format("{0:d4}", i - 1);

                    // Service fee, performance rate and commission are copied only when a service
                    // person is given; Idperson itself is assigned again below regardless.
                    if (b.IdServicePerson != null)
                    {
                        //没有服务人员是前端就报错误了，不需要检查
                        detailDTO.Idperson = b.IdServicePerson;
                        detailDTO.MCServiceFee = b.ProjectServiceFee; //计次服务费
                        detailDTO.Percentage = b.ProjectServicerPerfRate; //售后百分比
                        detailDTO.CommissionAmount = b.ProjectServicerPerfFee; //售后提成

                    }

                    detailDTO.Idinventory = projectDto.IdInventory;
                    detailDTO.IsPresent = false;
                    detailDTO.Idunit = projectDto.Inventory.Idunit;
                    detailDTO.BookingQuantity = b.UseQuantity;
                    detailDTO.Quantity = b.UseQuantity;
                    //取次卡扣次
                    var timeCardDto = DBSessionFactory.getDBSession().findTable("SELECT * FROM ME_MemberProjectStorage_TimesCard WHERE ID=" + Convert.ToInt64(b.IDKey).ToString()).getDTO(new TimesCardDTO(), 0) as TimesCardDTO;
                    //限制扣次但次卡没有使用次数
                    if (PackageIslimited)
                    {
                        // Each line loads its times-card row by IDKey and then applies three
                        // checks in order. For limited packages the use may not exceed
                        // BalanceTimes. A card with a non-MinValue expiration date earlier than
                        // today is rejected. A zero use quantity is rejected. Any failure throws a
                        // plain Exception naming the project.
                        if (timeCardDto.BalanceTimes < b.UseQuantity)
                        {
                            throw new Exception(string.Format("{0} 本次使用次数大于剩余次数，请重新填写", b.ProjectName));
                        }
                    }
                    if (timeCardDto.ExpirationDate != DateTime.MinValue)
                    {
                        if (timeCardDto.ExpirationDate.Date < DateTime.Now.Date)
                        {
                            throw new Exception(string.Format("{0} 已过期，无法扣次！", b.ProjectName));
                        }
                    }
                    if (b.UseQuantity == 0)
                    {
                        throw new Exception(string.Format("{0} 本次使用次数为0，无法扣次，请重新填写", b.ProjectName));
                    }

                    // Limited cards charge the average price per use, rounded to 2 places. The use
                    // that consumes exactly the remaining times takes BalanceAmount instead, so
                    // rounding residue lands on the last use. Example: ProjectAmount 100 over
                    // BuyTimes 3 and using 1 time gives 33.33. Unlimited cards charge 0.
                    detailDTO.TaxAmount = PackageIslimited ? (timeCardDto.BalanceTimes == b.UseQuantity ? timeCardDto.BalanceAmount :
                        Math.Round(((timeCardDto.ProjectAmount / timeCardDto.BuyTimes) * b.UseQuantity).Value, 2)
                        ) : 0;//金额(均摊/剩余金额)//不限制次数不扣次余额
                    // The tax rate is parsed from the inventory tax rate's Name, falling back to
                    // the store customer's tax rate Name. An unparsable or missing value becomes
                    // 0; otherwise it is scaled by 0.01, so a name "13" gives 0.13.
                    detailDTO.TaxRate = (SafeConvert.SafeDecimal(projectDto.Inventory.TaxRate != null ? projectDto.Inventory.TaxRate.Name : CloneTemp.Store.Customer.TaxRate != null ? CloneTemp.Store.Customer.TaxRate.Name : "", default(decimal?)) * 0.01M).GetValueOrDefault();
                    detailDTO.RetailPrice = GetInventoryRetailPrice(projectDto.IdInventory, CloneTemp.Idstore);
                    detailDTO.MemberPrice = detailDTO.RetailPrice;
                    detailDTO.MemberDiscountRate = decDiscountRate;//会员折扣，默认打折百分之百
                    // Net unit price equals TaxAmount / (1 + TaxRate) / UseQuantity: 33.33 at
                    // TaxRate 0.06 and one use is about 31.44 before FormatPrice. UseQuantity was
                    // checked non-zero above, so the division is defined.
                    detailDTO.Price = SCMFormat.FormatPrice(detailDTO.TaxAmount / (decDiscountRate + detailDTO.TaxRate) / b.UseQuantity);   //无税价
                    detailDTO.RetailAmount = detailDTO.RetailPrice * b.UseQuantity;                                                                   //零售金额
                    // Net amount is rounded to 2 places and tax is the remainder: 33.33 / 1.06
                    // rounds to 31.44, leaving Tax 1.89. The booking amount and the member-price
                    // amount both equal the tax-inclusive amount.
                    detailDTO.Amount = Math.Round((decimal)(detailDTO.TaxAmount / (decDiscountRate + detailDTO.TaxRate)), 2);      //核算金额
                    if (detailDTO.RetailAmount != 0)
                    {
                        // The amount discount is taken only when the retail amount is non-zero,
                        // which also avoids dividing by zero when no retail price was found.
                        detailDTO.DiscountRate = detailDTO.TaxAmount / detailDTO.RetailAmount; //金额折扣
                    }
                    detailDTO.TaxPrice = SCMFormat.FormatPrice(detailDTO.Price * (decDiscountRate + detailDTO.TaxRate));           //税价
                    detailDTO.Tax = detailDTO.TaxAmount - detailDTO.Amount;
                    detailDTO.BookingAmount = detailDTO.TaxAmount;       //预扣金额
                    detailDTO.AccountAmount = detailDTO.TaxAmount;       //会员价金额  
                    detailDTO.Idperson = b.IdServicePerson;
                    detailDTO.Status = DTOStatus.New;
                    CloneTemp.RetailDetails.Add(detailDTO);
                    // Each project line adds one usage entry (times-card id, amount charged, times
                    // used); ConsumeByPost hands these entries to SubstractTimesById.
                    TimesCardIds.Add(new TimesCardDTO() { ID = b.IDKey, UsedAmount = detailDTO.TaxAmount, UsedTimes = b.UseQuantity });
                }
            }
            return TimesCardIds;
        }

        //获取存货零售价
        private decimal? GetInventoryRetailPrice(object idInventory, object idstore)
        {
            DBSession DBsession = DBSessionFactory.getDBSession();
            // Price precedence: the store-specific retail price when it is non-empty, else the
            // inventory's retailPriceNew, else NULL. Both joins use the inventory's retail unit.
            // Ids are converted to Int64 before formatting into the SQL, and a NULL result comes
            // back as a null decimal.
            string sqlStr = @"SELECT(CASE WHEN ISNULL(sip.StoreRetailPrice, '') != '' THEN sip.StoreRetailPrice  WHEN [ip].retailPriceNew IS NOT null THEN [ip].retailPriceNew ELSE NULL END)  AS ProjectPrice
            FROM  dbo.AA_Inventory iv 
			LEFT JOIN dbo.AA_InventoryPrice [ip] ON iv.id=[ip].idinventory AND iv.idUnitByRetail=[ip].idunit
            LEFT JOIN dbo.AA_StoreInventoryPrice sip ON sip.idinventory = iv.id  AND sip.idstore ={1}   AND iv.idUnitByRetail=sip.idunit
            WHERE iv.id = {0}";
            return SafeConvert.SafeDecimal(DBsession.findValue(string.Format(sqlStr, Convert.ToInt64(idInventory), Convert.ToInt64(idstore))), default(decimal?));
        }

        #endregion
        #region 现金线下线上支付优化


        /// <summary>
        /// 检查储值有效期
        /// </summary>
        /// <param name="ExpirationDate">失效日期</param>
        /// <returns></returns>
        public MbSubCardEntity CheckExpirationDate(DateTime ExpirationDate)
        {
            // DateTime.MinValue means no expiration. Only calendar dates are compared, so a
            // voucher expiring today is still valid; one that expired yesterday returns IsSucceed
            // false with the same confirmation text PrepareData throws.
            MbSubCardEntity result = new MbSubCardEntity() { IsSucceed = true };

            if (ExpirationDate != DateTime.MinValue)
            {
                if (ExpirationDate.Date < DateTime.Now.Date)
                {
                    result.IsSucceed = false;
                    result.ErrorMsg = "当前储值已失效，是否保存？";
                }
            }
            return result;
        }
        /// <summary>
        /// 微生活项目储值
        /// </summary>
        /// <param name="Data">项目储值单</param>
        /// <param name="isCheckDate">是否检查过有效期</param>
        /// <returns></returns>
        public Ufida.T.ME.DTO.MemberMBDTO.MbSubCardEntity SaveByPost(ProjectStorageVoucherDTO Data, bool isCheckDate = false)
        {
            // Orchestrates an external save inside the caller's transaction. Settlement lines that
            // were charged successfully are collected in mayReturnThirdPayList. Any exception from
            // validation, payment, creation or audit refunds those lines, rolls back, logs the
            // error and returns IsSucceed false instead of throwing.
            Stopwatch watch = new Stopwatch();
            watch.Start();
            ProjectStorageVoucherDTO storageDTOAll = new ProjectStorageVoucherDTO();
            IList<ProjectStorageVoucherMutiSettleDetailDTO> mayReturnThirdPayList = new List<ProjectStorageVoucherMutiSettleDetailDTO>();
            bool isFailureRefund = false;//记录是否支付失败，true为支付失败
            try
            {
                // The member is validated before any data is prepared or charged, so an invalid
                // member never reaches payment.
                ValidateMember(Data.IdMember);

                //此处用来处理前板单独使用储值接口传进来的dataSource为null的问题
                if (Data.DataSource == null)
                {
                    IEnumService enumSrc = ServiceFactory.getService<IEnumService>();
                    Data.DataSource = enumSrc.getEnumValue("MemberStorageDataSource", "01");
                }
                // With isCheckDate true, an expired voucher throws here, before any code is issued
                // or payment made.
                PrepareData(Data, isCheckDate);
                Dictionary<string, object> param = new Dictionary<string, object>();
                param.Add("IsAudit", true);
                // Check runs PreCreate and marks the DTO so later PreCreate calls skip the
                // validation; validation errors are raised as one plain Exception.
                Check(Data);
                try
                {
                    Stopwatch watch1 = new Stopwatch();
                    watch1.Start();
                    // Only failures inside NormalPay set isFailureRefund. That flag adds the
                    // "please resubmit" suffix to non-business error messages, so a payment
                    // failure can be told apart from save or audit failures.
                    NormalPay(Data, mayReturnThirdPayList);
                    LogPerformance.Info("ProjectStorageBP.NormalPay", watch1);
                }
                catch (System.Exception)
                {
                    isFailureRefund = true;
                    throw;
                }

                //创建项目储值单数据


                CreateProjectStorage(Data, param);
                //提交事物
                ServiceMethodResvol.UserCtrlCommitTrans();
            }
            catch (System.Exception e)
            {
                // Order in the error path: charged third-party lines are refunded before the
                // rollback. The throwaway DTO only carries the charged lines to PayException, so
                // lines never charged are not refunded.
                LogContext.NewPOSLog.Warn("ProjectStorageBP.SaveByPost异常：", e);
                string err = e.Message;
                storageDTOAll.StorageMutiSettleDetails = mayReturnThirdPayList;//把可以退款的第三方设置到单据表身里面
                PayException(storageDTOAll);
                ServiceMethodResvol.UserCtrlRollBackTrans();
                // Message selection: the raw message by default, with the retry suffix for payment
                // failures that are neither BusinessException nor WxPayException. A
                // BusinessException always uses its resource text. Errors wrapped by
                // CreateProjectStorage are plain Exceptions, so their composed message is returned
                // as is.
                if (isFailureRefund && !(e is BusinessException) && !(e is WxPayException))
                {
                    err = e.Message + "  支付失败，请重新提交！";

                }


                if (e is BusinessException)
                {
                    err = (e as BusinessException).GetResourceValue(); ;

                }
                ProjectStorageLogs(Data, "error", err);
                return new MbSubCardEntity() { IsSucceed = false, ErrorMsg = err };
            }

            LogPerformance.Info("ProjectStorageBP.SaveByPost", watch);
            // On success the voucher's ID, not its code, is returned under StorageCode.
            return new MbSubCardEntity() { IsSucceed = true, Data = new { StorageCode = Data.ID } };
        }


        #region 创建项目储值单数据
        /// <summary>
        /// 创建项目储值单数据
        /// </summary>
        /// <param name="dto">项目储值单data</param>
        /// <param name="param">自定义参数，参数</param>
        public void CreateProjectStorage(ProjectStorageVoucherDTO dto, Dictionary<string, object> param)
        {
            // Mirrors Create without PrepareData, which SaveByPost has already run. After the
            // insert the voucher is reloaded without permission checks and audited when the
            // "IsAudit" key is present; only the key is checked, not its value.
            Exception lastError = null;

            try
            {
                //单据编号为空的情况下，由系统默认生成单据编号，否则使用传入的单据编号
                dto.Code = string.IsNullOrEmpty(dto.Code) ? voucherTypeSrv.GetNewAutoCode("ME27", dto) : dto.Code;
                Stopwatch watch = new Stopwatch();
                watch.Start();

                // The organisation and DataSource are filled again here because this method is
                // public and may be called without SaveByPost's preparation.
                AddMarketingOrgan(dto);

                if (dto.DataSource == null)  //如果前端没有传来DataSource则设置为00
                {
                    IEnumService enumSrv = ServiceFactory.getService<IEnumService>();
                    Ufida.T.EAP.Domains.EnumItem emunSrc = enumSrv.getEnumValue("MemberStorageDataSource", "00");
                    dto.DataSource = emunSrc;
                }

                CalculateIntegral(dto); //计算本次积分
                Be.Create(dto);
                ProjectStorageLogs(dto, "add");
                voucherTypeSrv.DoCodeConcurrent("ME27", dto); //释放编码
                LogPerformance.Info("ProjectStorageBP.Create", watch);
                // Audit works on the reloaded voucher, so it sees the saved ID and state, not the
                // incoming DTO.
                var createdVoucher = FindByIdNoAuth(dto.ID);
                if (param.ContainsKey("IsAudit"))
                {
                    try
                    {
                        Audit(createdVoucher);
                        ProjectStorageLogs(dto, "AutoAudit");
                    }
                    catch (BusinessException exp)
                    {
                        // An audit BusinessException is replaced by a plain Exception carrying the
                        // resource text in Data["storageError"] and is also logged. Because the
                        // replacement is not a BusinessException, the outer catch does not catch
                        // it a second time.
                        if (lastError == null)
                        {
                            lastError = new Exception("次卡储值单审核异常；" + exp.GetResourceValue());
                        }
                        lastError.Data.Add("storageError", exp.GetResourceValue());
                        ProjectStorageLogs(dto, "error", exp.Message);
                        throw lastError;
                    }
                }
            }
            catch (BusinessException ex)
            {

                // BusinessExceptions from code issuing, creation or logging are wrapped the same
                // way with a save-failure prefix. Other exception types pass through this method
                // unchanged.
                if (lastError == null)
                {
                    lastError = new Exception("次卡储值单保存异常；" + ex.GetResourceValue());
                }
                lastError.Data.Add("storageError", ex.GetResourceValue());
                ProjectStorageLogs(dto, "error", ex.Message);
                throw lastError;
            }
        }
        #endregion
        /// <summary>
        /// 支付失败时对已支付的第三方结算方式退款
        /// </summary>
        /// <param name="refundDTO"></param>
        private void PayException(ProjectStorageVoucherDTO refundDTO)
        {
            // Nothing to refund when no settlement lines are given. Each refund failure is logged
            // and the loop continues, so one failed refund does not stop the refunds of the other
            // lines.
            if (refundDTO == null || refundDTO.StorageMutiSettleDetails == null || refundDTO.StorageMutiSettleDetails.Count < 1)
            {
                return;
            }
            foreach (ProjectStorageVoucherMutiSettleDetailDTO orderMutiSettleDetailDTO in refundDTO.StorageMutiSettleDetails)
            {
                //20240924同步会籍公司的逻辑
                if (orderMutiSettleDetailDTO.DataSource != null && orderMutiSettleDetailDTO.DataSource.Id.ToString() == "51785")
                {
                    // Lines whose DataSource id is "51785" are skipped here, just as NormalPay
                    // skips charging them.
                    continue;
                }
                // The pay tool is chosen by settlement style. Styles without a tool are neither
                // refunded here nor charged in NormalPay.
                IPayTool<ProjectStorageVoucherMutiSettleDetailDTO> payToolInstance = PayToolFactory<ProjectStorageVoucherMutiSettleDetailDTO>.GetInstance(orderMutiSettleDetailDTO.SettleStyle);
                if (payToolInstance != null)
                {
                    try
                    {
                        payToolInstance.ExecuteRefund(orderMutiSettleDetailDTO);
                    }
                    catch (Exception e)
                    {
                        LogContext.NewPOSLog.Warn(string.Format("ProjectStorageBP.PayException方法，结算方式为:{0},退款失败:{1}", orderMutiSettleDetailDTO.SettleStyle.Name, e.Message));
                    }
                }
            }
        }
        #region 混合支付
        /// <summary>
        /// Charges each settlement line through its pay tool in list order. A line joins the
        /// refundable list only after ExecutePay returns, so when a later line throws, the earlier
        /// charged lines are the ones SaveByPost refunds.
        /// </summary>
        private void NormalPay(ProjectStorageVoucherDTO dto, IList<ProjectStorageVoucherMutiSettleDetailDTO> mayReturnThirdPayList)
        {
            if (dto == null || dto.StorageMutiSettleDetails == null || dto.StorageMutiSettleDetails.Count < 1)
            {
                return;
            }
            IBankAccountService bankAccountSrv = ServiceFactory.getService<IBankAccountService>();
            foreach (ProjectStorageVoucherMutiSettleDetailDTO orderMutiSettleDetailDTO in dto.StorageMutiSettleDetails)
            {
                // BankAccount is loaded from IdbankAccount for every line, including lines skipped
                // below, before any payment is attempted.
                orderMutiSettleDetailDTO.BankAccount = bankAccountSrv.FindById(orderMutiSettleDetailDTO.IdbankAccount);//接口里面BankAccount为null
                //20240924同步会籍公司的逻辑
                if (orderMutiSettleDetailDTO.DataSource != null && orderMutiSettleDetailDTO.DataSource.Id.ToString() == "51785")
                {
                    continue;
                }
                IPayTool<ProjectStorageVoucherMutiSettleDetailDTO> payToolInstance = PayToolFactory<ProjectStorageVoucherMutiSettleDetailDTO>.GetInstance(orderMutiSettleDetailDTO.SettleStyle);
                if (payToolInstance != null)
                {
                    payToolInstance.ExecutePay(orderMutiSettleDetailDTO);
                    mayReturnThirdPayList.Add(orderMutiSettleDetailDTO);
                }
            }
        }
        #endregion 混合支付

        #region 预处理


        /// <summary>
        /// Turns a failed PreCreate into one Exception whose message joins the errors with ";":
        /// messages "A" and "B" give "A;B". Success sets the skip flag so a later PreCreate on the
        /// same DTO returns success without checking again.
        /// </summary>
        private void Check(ProjectStorageVoucherDTO dto)
        {
            #region PreCheck
            MethodReturns preCheckReturns = PreCreate(dto);
            if (preCheckReturns.Succes)
            {
                dto.SetDynamicFieldValue("__IsJumpPreCreate__", true);
            }
            else
            {
                StringBuilder msgBuilder = new StringBuilder();
                foreach (string msg in preCheckReturns.ErrorMessages)
                {
                    if (msgBuilder.Length > 0)
                    {
                        msgBuilder.Append(";");
                    }
                    msgBuilder.Append(msg);
                }
                throw new Exception(msgBuilder.ToString());
            }
            #endregion
        }
        /// <summary>
        /// Runs the checks in order and stops at the first failure, leaving its message in the
        /// result: U-member storage enabled, authority, header fields, details and settlements,
        /// then marketing organisation. When the skip flag is already set, the result is success
        /// with no checks.
        /// </summary>
        public MethodReturns PreCreate(ProjectStorageVoucherDTO dto)
        {
            MethodReturns returns = new MethodReturns();
            if (!SafeConvert.SafeBool(dto.GetDynamicFieldValue("__IsJumpPreCreate__"), false))
            {
                if (!PreEnableMemberStorage(dto, returns))
                {
                    return returns;
                }
                if (!IsHasAuth("Add", returns))
                {
                    return returns;
                }

                if (!ProcHeader(dto, returns))
                {
                    return returns;
                }
                if (!ProcStorageDTO(dto, returns))
                {
                    return returns;
                }
                // The organisation was filled by PrepareData's AddMarketingOrgan; it is still null
                // only when neither an organisation id nor the user's organisation was available.
                if (dto.MarketingOrgan == null)
                {
                    returns.AddErrorMessage("请传入机构编码信息！");
                    return returns;
                }
            }



            returns.Succes = true;
            return returns;
        }

        /// <summary>
        /// 判断会员接入U会员且会员已完成账户初始化情况下判断会员储值单是否可以储值
        /// </summary>
        /// <param name="dto">项目储值单</param>
        /// <param name="rt">返回结果</param>
        /// <returns></returns>
        private bool PreEnableMemberStorage(ProjectStorageVoucherDTO dto, MethodReturns rt)
        {
            // Converts the member id to int and defers to IsEnableMemberStorage; the result and
            // any error message come from there.
            bool Isvialuate = true;
            var dbsession = DBSessionFactory.getDBSession();

            int idmember = Convert.ToInt32(dto.IdMember);
            if (!IsEnableMemberStorage(idmember, rt))
            {
                Isvialuate = false;
            }
            return Isvialuate;
        }

        protected bool IsEnableMemberStorage(int idmember, MethodReturns returns)
        {
            // The check applies only when account option ME/UMember equals "1". In that case
            // MemberStorageBP decides whether the member can take storage, and a refusal adds the
            // sync message. With any other option value storage is allowed.
            if (optionService.GetAccountInfo("ME", "UMember").Value == "1")
            {
                //判断会员是否存在
                MemberStorageBP memberStorageBP = new MemberStorageBP();
                bool enabled = memberStorageBP.IsEnableMemberStorageForMemberId(idmember);
                if (!enabled)
                {
                    returns.AddErrorMessage(@"会员储值余额尚未同步至U会员，无法储值。U会员可前往会员中心进行储值！");
                }
                return enabled;
            }
            return true;
        }

        //判断权限
        protected bool IsHasAuth(string authName, MethodReturns returns)
        {
            return true;
        }

        /// <summary>
        /// 处理表头传入数据
        /// </summary>
        /// <param name="dto">项目储值单</param>
        /// <param name="returns">返回结果</param>
        /// <returns></returns>
        private bool ProcHeader(ProjectStorageVoucherDTO dto, MethodReturns returns)
        {
            // Header rules: a null DTO fails. A missing voucher date defaults to today.
            // StorageAmount must be present and non-zero, though a negative value is allowed and
            // means a refund. The external-code, store and integral checks then run with
            // short-circuit, so the first failure stops the rest.
            if (dto == null)
            {
                returns.AddErrorMessage("参数不能为空");

                return false;
            }

            if (dto.VoucherDate == DateTime.MinValue)
            {
                dto.VoucherDate = DateTime.Today;
            }
            if (!dto.StorageAmount.HasValue)
            {
                returns.AddErrorMessage("没有传入储值总额(StorageAmount)");
                return false;
            }
            if (dto.StorageAmount.HasValue && dto.StorageAmount == 0)
            {
                returns.AddErrorMessage("储值总额不能为0");
                return false;
            }

            if (!CheckExternalCode(dto, returns) || !ProcStore(dto, returns) || !ProcMemberIntegral(dto, returns))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 外部单位校验
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="returns"></param>
        /// <returns></returns>
        private bool CheckExternalCode(ProjectStorageVoucherDTO dto, MethodReturns returns)
        {
            // The POS code, shift voucher code and ExternalCode rules apply only when
            // DataSource.Id is "51205". DataSource is dereferenced without a null check;
            // SaveByPost fills it before this runs.
            if (dto.DataSource.Id == "51205")
            {
                if (string.IsNullOrEmpty(dto.PosCode))
                {
                    returns.AddErrorMessage("没有传入POS机编号(PosCode)");
                    return false;
                }
                if (string.IsNullOrEmpty(dto.ShiftVoucherCode))
                {
                    returns.AddErrorMessage("没有传入交接班号(ShiftVoucherCode)");
                    return false;
                }
                if (string.IsNullOrEmpty(dto.ExternalCode))
                {
                    returns.AddErrorMessage("没有传入外部系统单据编码(ExternalCode)");
                    return false;
                }
                // Duplicate guard: any existing voucher with the same trimmed, escaped
                // ExternalCode rejects the save.
                UFTable uftable = Be.FindTable("id,code", " ProjectStorageVoucherDTO.ExternalCode='" + EscapeSql(dto.ExternalCode.Trim()) + "'");
                if (uftable != null && uftable.DataTable.Rows.Count > 0)
                {
                    returns.AddErrorMessage("外部系统单据编码(ExternalCode):" + dto.ExternalCode.Trim() + "已使用");
                    return false;
                }


            }
            return true;
        }



        /// <summary>
        /// A store that cannot be found and a disabled store produce the same error; an enabled
        /// store is attached to the DTO for the later steps.
        /// </summary>
        private bool ProcStore(ProjectStorageVoucherDTO dto, MethodReturns returns)
        {
            IStore storService = ServiceFactory.getService<IStore>();
            StoreDTO store = storService.FindById(dto.IdStore);
            if (store != null && store.Disabled == false)
            {
                dto.Store = store;
                return true;
            }
            else
            {
                returns.AddErrorMessage("当前门店(Store)不存在或已停用");
                return false;
            }
        }

        private bool ProcMemberIntegral(ProjectStorageVoucherDTO dto, MethodReturns returns)
        {
            return true;
        }

        /// <summary>
        /// Validates the detail and settlement lines and distributes StorageAmount across the
        /// details in proportion to retail value. Lines are then stamped as New and linked to the
        /// voucher. For refunds (negative StorageAmount) each detail is checked against the
        /// member's times-card balance.
        /// </summary>
        private bool ProcStorageDTO(ProjectStorageVoucherDTO dto, MethodReturns returns)
        {
            // Commission percentages arrive as whole percents and are divided by this scale.
            int scale = 100;
            if (dto.Details == null || dto.Details.Count == 0)
            {
                returns.AddErrorMessage("没有传入次卡储值明细(Details)");
                return false;
            }
            // Sum over nullable amounts ignores nulls and returns 0 for none, so .Value is defined
            // here. This first total uses the client's amounts and feeds only the sign check.
            decimal total = dto.Details.Sum(t => t.Amount).Value;



            // Unless the package is limited, the client total and StorageAmount must not have
            // opposite signs: a detail total of -50 with StorageAmount 100 is rejected.
            if (!SafeConvert.SafeBool(dto.ServiceClass?.IsLimit, false) && (total < 0 && dto.StorageAmount > 0 || total > 0 && dto.StorageAmount < 0))
            {
                returns.AddErrorMessage("不允许储值金额与项目金额合计一正一负，请修改！");
                return false;
            }
            if (dto.StorageMutiSettleDetails == null || dto.StorageMutiSettleDetails.Count == 0)
            {
                returns.AddErrorMessage("没有传入结算方式(StorageMutiSettleDetails)");
                return false;
            }
            // Every detail's RetailPrice is replaced with the store or inventory retail price, and
            // the save fails if any inventory has none.
            if (!ProcGetRetailPrice(dto, returns))
            {
                return false;
            }
            // For limited packages every quantity is forced to 1, so the allocation below weighs
            // lines by retail price alone.
            if (SafeConvert.SafeBool(dto.ServiceClass?.IsLimit, false))
            {
                dto.Details.ForEach(t => t.Quantity = 1);
            }
            // Second total: retail price times absolute quantity over all details; it is the
            // denominator of the proportional split.
            total = dto.Details.Sum(t => t.RetailPrice.GetValueOrDefault() * (t.Quantity < 0 ? -t.Quantity.GetValueOrDefault() : t.Quantity.GetValueOrDefault()));

            decimal sum = 0;
            string sql = string.Empty;
            DBSession dbSession = DBSessionFactory.getDBSession();
            // Every detail except the last gets round(StorageAmount × weight / total, 2), and the
            // last gets what is left so the details sum to StorageAmount exactly. Example: weights
            // 30 and 60, total 90, StorageAmount 100 give 33.33 and 66.67. With two or more
            // details and a total of 0, the decimal division throws DivideByZeroException.
            for (int i = 0; i < dto.Details.Count; i++)
            {
                ProjectStorageVoucherProjectDetailDTO detailDTO = dto.Details[i];
                if (detailDTO == null)
                {
                    returns.AddErrorMessage("没有传入储值明细(Details)");
                    return false;
                }
                if (!detailDTO.Amount.HasValue)
                {
                    returns.AddErrorMessage("没有传入本次储值金额(Amount)");
                    return false;
                }
                //设置本次储值明细的金额
                //此处的计算过于乱，必须按照目前计算方式计算
                decimal psum = detailDTO.RetailPrice.GetValueOrDefault() * (detailDTO.Quantity < 0 ? -detailDTO.Quantity.GetValueOrDefault() : detailDTO.Quantity.GetValueOrDefault());
                if (i + 1 != dto.Details.Count)
                {
                    detailDTO.Amount = Math.Round((dto.StorageAmount * (psum / total)).Value, 2);
                    sum += detailDTO.Amount.GetValueOrDefault();
                }
                else
                {
                    detailDTO.Amount = dto.StorageAmount - sum;
                }
                //储值单单价【用于报表】
                detailDTO.UnitPrice = detailDTO.Quantity == 0 ? detailDTO.RetailPrice : detailDTO.Amount / detailDTO.Quantity;

                //储值单单价折扣率【用于报表】
                detailDTO.Discount = detailDTO.Quantity == 0 ? 0 : detailDTO.Amount / psum;

                // For limited packages quantity, unit price and discount are cleared after the
                // split, which is why the refund check below compares only amounts for them.
                if (SafeConvert.SafeBool(dto.ServiceClass?.IsLimit, false))
                {
                    detailDTO.Quantity = null;
                    detailDTO.UnitPrice = null;
                    detailDTO.Discount = null;
                }
                // Without a service person both commission fields are cleared. Otherwise the
                // percent is scaled and applied to the allocated amount: 5 becomes 0.05 and gives
                // 1.6665 on 33.33. A zero amount gives zero commission.
                if (detailDTO.IdPerson == null || string.IsNullOrEmpty(detailDTO.IdPerson.ToString()))   //自动赋提成
                {
                    detailDTO.Percentage = null;
                    detailDTO.CommissionAmount = null;
                }
                else if (detailDTO.Amount != 0)
                {
                    detailDTO.Percentage = detailDTO.Percentage / scale;
                    detailDTO.CommissionAmount = detailDTO.Percentage * detailDTO.Amount;
                }
                else
                {
                    detailDTO.CommissionAmount = 0;
                }

                detailDTO.IdProjectStorageVoucherDTO = dto.ID;
                detailDTO.Status = DTOStatus.New;

                //当为退余额/退次情况下，检查项目储值余额/次数是否为负数
                if (dto.StorageAmount < 0)
                {
                    // Refund check: finds the member's times-card row matching package, project,
                    // effective date and expiration date, with NULL comparisons when a value is
                    // unset. No matching row rejects the refund.
                    sql = "SELECT IdServiceProject,BalanceAmount,BalanceTimes,ProjectAmount,BuyTimes FROM ME_MemberProjectStorage_TimesCard WHERE IdServiceProjectPackage {0} AND IdServiceProject {1} AND ExpirationDate {2} AND EffectDate {3}  AND IdMember={4};";
                    sql = string.Format(sql,
                        string.IsNullOrEmpty(dto.IdServiceClass.ToString()) ? " IS NULL" : " = " + Convert.ToInt64(dto.IdServiceClass).ToString(),
                        string.IsNullOrEmpty(detailDTO.IdServiceProject.ToString()) ? " IS NULL" : " = " + Convert.ToInt64(detailDTO.IdServiceProject).ToString(),
                        dto.ExpirationDate == DateTime.MinValue ? " IS NULL" : " = '" + dto.ExpirationDate + "'",
                        dto.EffectiveDate == DateTime.MinValue ? " IS NULL" : " = '" + dto.EffectiveDate + "'",
                        Convert.ToInt64(dto.IdMember));//查询会员区分项目套餐是否储值余额/序卡剩余次数

                    var fiveTable = dbSession.findTable(sql.ToString());
                    if (fiveTable.DataTable.Rows.Count == 0)
                    {
                        returns.AddErrorMessage("当前退款导致该会员的项目储值余额 / 项目剩余次数为负数或者零，请修改！检查时按“套餐 + 项目 + 生效日期 + 失效日期”来进行检查");
                        return false;
                    }
                    // Only the first matching row is used. A null balance falls back to the
                    // original amount or times, so a card with no usage recorded is compared
                    // against its full purchase.
                    System.Data.DataRow dbRow = fiveTable.DataTable.Rows[0];
                    //余额或剩余次数为空时取原金额或原次数
                    decimal? balanceAmount = SafeConvert.SafeDecimal(dbRow["BalanceAmount"], default(decimal?)) ?? SafeConvert.SafeDecimal(dbRow["ProjectAmount"], default(decimal?));
                    decimal? balanceTimes = SafeConvert.SafeDecimal(dbRow["BalanceTimes"], default(decimal?)) ?? SafeConvert.SafeDecimal(dbRow["BuyTimes"], default(decimal?));
                    // The detail compared is the first one with the row's project id. A pass
                    // continues to the next detail; any other outcome rejects the refund.
                    var itemDetail = dto.Details.FirstOrDefault(t => t.IdServiceProject.ToString() == dbRow["IdServiceProject"].ToString());
                    if (itemDetail != null)
                    {
                        if (dto.ServiceClass != null)
                        {
                            //套餐限制，将项目储值余额与数据库中的余额比较（绝对值）
                            if (dto.ServiceClass.IsLimit)
                            {
                                // Limited packages compare absolute amount only. Otherwise both
                                // the absolute amount and the absolute quantity must be within the
                                // balance: refunding 3 times against 2 remaining fails.
                                if (Math.Abs(itemDetail.Amount.Value) <= Math.Abs(balanceAmount.Value))
                                {
                                    continue;
                                }
                            }
                            //没有限制，将项目储值余额与项目剩余次数分别比较
                            else if (Math.Abs(itemDetail.Amount.Value) <= Math.Abs(balanceAmount.Value) && Math.Abs(itemDetail.Quantity.Value) <= Math.Abs(balanceTimes.Value))
                            {
                                continue;
                            }
                        }
                        else if (Math.Abs(itemDetail.Amount.Value) <= Math.Abs(balanceAmount.Value) && Math.Abs(itemDetail.Quantity.Value) <= Math.Abs(balanceTimes.Value))
                        {
                            continue;
                        }
                    }
                    returns.AddErrorMessage("当前退款导致该会员的项目储值余额 / 项目剩余次数为负数，请修改！检查时按“套餐 + 项目 + 生效日期 + 失效日期”来进行检查");
                    return false;
                }
            }
            // Every settlement line needs a non-zero StorageAmount. Lines are coded as the voucher
            // code plus a 4-digit sequence from 1, so "PS001" gives "PS001-0001", "PS001-0002".
            for (int i = 0; i < dto.StorageMutiSettleDetails.Count; i++)
            {
                ProjectStorageVoucherMutiSettleDetailDTO mutiSettleDTO = dto.StorageMutiSettleDetails[i];
                if (mutiSettleDTO == null)
                {
                    returns.AddErrorMessage("没有传入结算方式明细(ProjectStorageVoucherMutiSettleDetailDTO)");
                    return false;
                }
                if (!mutiSettleDTO.StorageAmount.HasValue || mutiSettleDTO.StorageAmount == 0)
                {
                    returns.AddErrorMessage("结算储值金额(StorageAmount)不能为0");
                    return false;
                }
                mutiSettleDTO.Code = string.Format("{0}-{1}", dto.Code, (i + 1).ToString("0000"));
                mutiSettleDTO.Status = DTOStatus.New;
                mutiSettleDTO.IdProjectStorageVoucherDTO = dto.ID;
            }
            dto.Status = DTOStatus.New;
            return true;
        }
        // 处理零售价
        /// <summary>
        /// 处理零售价
        /// </summary>
        /// <param name="dto">储值单dto</param>
        /// <param name="returns">返回结果</param>
        /// <returns>查询结果</returns>
        private bool ProcGetRetailPrice(ProjectStorageVoucherDTO dto, MethodReturns returns)
        {
            // One query prices all distinct inventories of the details. Every inventory must have
            // a price, or nothing is assigned and the error lists each unpriced "code name" joined
            // by "、" with the trailing separator trimmed.
            bool allPriced = true;
            string sql;
            // Each detail's ServiceProject must be loaded here; inventory ids are converted to
            // Int64 text and de-duplicated for the IN list.
            var invList = dto.Details.Select(d => Convert.ToInt64(d.ServiceProject.IdInventory).ToString()).Distinct().Select(t => t).ToList();
            DBSession dbSession = DBSessionFactory.getDBSession();
            // Same price precedence as GetInventoryRetailPrice: the store price, then
            // retailPriceNew, then NULL.
            sql = @"SELECT iv.id,iv.name,iv.code,(CASE WHEN ISNULL(sip.StoreRetailPrice,'')!= '' THEN sip.StoreRetailPrice  WHEN [ip].retailPriceNew IS NOT null THEN [ip].retailPriceNew ELSE NULL END)  AS RetailPrice 
                FROM dbo.AA_Inventory iv   
                LEFT JOIN dbo.AA_InventoryPrice [ip] ON iv.id=[ip].idinventory AND iv.idUnitByRetail=[ip].idunit
                LEFT JOIN dbo.AA_StoreInventoryPrice sip ON   iv.id=sip.idinventory  AND sip.idstore={0} AND iv.idUnitByRetail=sip.idunit
	            WHERE iv.id IN ({1});";
            UFTable ufTable = dbSession.findTable(string.Format(sql, Convert.ToInt64(dto.IdStore), string.Join(",", invList)));
            var retailPriceDic = new Dictionary<object, decimal?>();
            decimal? RetailPrice = default(decimal?);
            StringBuilder invStr = new StringBuilder();
            foreach (System.Data.DataRow row in ufTable.DataTable.Rows)
            {
                RetailPrice = SafeConvert.SafeDecimal(row["RetailPrice"], default(decimal?));
                if (!RetailPrice.HasValue)
                {
                    allPriced = false;
                    invStr.Append(string.Format("{0} {1}、", row["code"], row["name"]));
                }
                // The dictionary is keyed by the raw id values returned by the query; the
                // assignment below looks details up by their inventory id.
                retailPriceDic.Add(row["id"], RetailPrice);
            }
            if (allPriced)
            {
                dto.Details.ForEach(t => t.RetailPrice = retailPriceDic[t.ServiceProject.IdInventory]);
            }
            else
            {
                returns.AddErrorMessage(@"请在存货档案上指定以下存货的零售价：" + invStr.ToString().TrimEnd(new char[] { '、' }) + "！");
            }
            return allPriced;
        }
        #endregion 预处理
        /// <summary>
        /// 准备数据
        /// </summary>
        private void PrepareData(ProjectStorageVoucherDTO dto, bool isCheckDate = false)
        {
            // The expiration check runs only when requested, and compares dates only.
            if (isCheckDate && dto.ExpirationDate != DateTime.MinValue)
            {
                if (dto.ExpirationDate.Date < DateTime.Now.Date)
                {
                    throw new Exception("当前储值已失效，是否保存？");
                }
            }


            // References are synced before anything else, then maker, code and dates are filled,
            // so the code request below sees the synced voucher.
            SyncReferenceHelper.SyncReferenceProperty(dto);
            var user = us.GetCurrentUser();
            dto.MakerId = user.ID;
            dto.Maker = user.Code;
            dto.Code = string.IsNullOrEmpty(dto.Code) ? voucherTypeSrv.GetNewAutoCode("ME27", dto) : dto.Code;
            // Both dates are truncated to midnight; PreCreate and the refund lookup compare them
            // as stored dates.
            dto.EffectiveDate = dto.EffectiveDate.Date;
            dto.ExpirationDate = dto.ExpirationDate.Date;
            dto.SetDynamicFieldValue("__ManByAuto__", true);
            // Settlement lines inherit the voucher's DataSource and a back-reference to it.
            // GetOutRequestNo reads the voucher code through that back-reference, so it has to be
            // set before SetForAliAndWXProperty.
            if (dto.StorageMutiSettleDetails != null && dto.StorageMutiSettleDetails.Count > 0)
            {
                foreach (ProjectStorageVoucherMutiSettleDetailDTO mutiSettleDTO in dto.StorageMutiSettleDetails)
                {
                    mutiSettleDTO.DataSource = dto.DataSource;
                    mutiSettleDTO.ProjectStorageVoucher = dto;
                    SetForAliAndWXProperty(mutiSettleDTO, Convert.ToString(dto.IdStore));
                }
            }

            AddMarketingOrgan(dto);
            // When RE/CashierCheckAccount equals "1747", any day voucher code from the client is
            // cleared.
            if (optionService.GetAccountInfo("RE", "CashierCheckAccount").Value.Equals("1747"))
            {
                dto.DayVoucherCode = null;
            }


            //需求：如果界面没有填写会员，则必须先判断有没有该门店的默认会员，如果没有不允许保存单据
            //暂时修改成查询当前机构有没有可用的销售客户
            var persister = new NewDTOPersister();
            PartnerDTO partnerDTO = new PartnerDTO();


            OqlCommand oql = new OqlCommand();
            // The first sales customer that is not disabled in the current user's marketing
            // organisation becomes both customer and settlement customer. When the organisation
            // has none, the save is rejected with ME_ProjectStorage_NoPartner.
            oql.WhereOql = " SellCustomer=1 And disabled=0 And idMarketingOrgan='" + (user.IdMarketingOrgan)?.ToString() + "'";  //当前人所属的机构，目前存在跨机构刷单的情况

            oql.OPathStr = "ID,Code,Name";
            var table = persister.SearchTable(partnerDTO, oql);
            if (table != null && table.DataTable.Rows.Count > 0)
            {
                partnerDTO = table.getDTO(partnerDTO, 0) as PartnerDTO;
            }
            else
            {
                throw new BusinessException("ME_ProjectStorage_NoPartner");
            }
            if (partnerDTO != null)
            {
                dto.Idcustomer = partnerDTO.ID;
                dto.Customer = partnerDTO;

                //设置默认结算客户
                dto.IdsettleCustomer = partnerDTO.ID;
                dto.SettleCustomer = partnerDTO;
            }
        }

        /// <summary>
        /// Settlement code "995" is first resolved to a concrete style from the payment code. The
        /// switch then runs on the possibly replaced style, so a resolved "999" or "998" line also
        /// gets request numbers. Existing OutRequestNo and TradeNo values are kept; TradeNo
        /// defaults to OutRequestNo.
        /// </summary>
        private void SetForAliAndWXProperty(ProjectStorageVoucherMutiSettleDetailDTO settleDetailDTO, string idStore)
        {
            if (settleDetailDTO.SettleStyle.Code == "995")
            {
                SetRealSettleStyle(settleDetailDTO, idStore);
            }
            switch (settleDetailDTO.SettleStyle.Code)
            {
                case "999":
                case "998":
                    if (string.IsNullOrEmpty(settleDetailDTO.OutRequestNo))
                    {
                        settleDetailDTO.OutRequestNo = GetOutRequestNo(settleDetailDTO);
                    }
                    if (string.IsNullOrEmpty(settleDetailDTO.TradeNo))
                    {
                        settleDetailDTO.TradeNo = settleDetailDTO.OutRequestNo;
                    }
                    break;
                default:
                    break;
            }
        }

        private void SetRealSettleStyle(ProjectStorageVoucherMutiSettleDetailDTO payment, object idStore)
        {
           // Payment code → settlement style id → the store's bank account for that style. The
           // bank account and the full settlement style are then loaded onto the line, replacing
           // the style sent by the client.
           var idSettle= GetIDSettleByPaymentCode(payment.PaymentCode);//根据付款码获取其结算方式
            var bankAccountId= GetBankAccount(idSettle, idStore);//为当前款主设置指定门店对应的结算方式下的银行账号
           
            var persister = new NewDTOPersister();

            var oql = new OqlCommand() { StandardLevel = 2 };
            var bankAccountSrv = ServiceFactory.getService<IBankAccountService>();

            payment.IdbankAccount = bankAccountId;
            payment.BankAccount = bankAccountSrv.FindById(bankAccountId);
            payment.SettleStyle = persister.SearchByID(new SettleStyleDTO(), idSettle, oql) as SettleStyleDTO;
            payment.IdsettleStyle = payment.SettleStyle.ID;
        }


        private object GetBankAccount(object idSettle, object idStore)
        {

            // Missing rows and a zero id both fall back to 0, which raises the error asking for
            // settlement styles on the store record.
            int bankAccountId = SafeConvert.SafeInt(DBSessionFactory.getDBSession().findValue("select idbankaccount from AA_DR_Store_SettleStyle where idstoredto=" + Convert.ToInt64(idStore).ToString() + " and idsettlestyle=" + Convert.ToInt64(idSettle).ToString()), 0);
            if (bankAccountId != 0)
            {
                return bankAccountId;
            }
            throw new BusinessException("使用扫码付款必须在门店档案添加微信和支付宝结算方式！");
        }

        /// <summary>
        /// 通过匹配正则表达式获取结算方式
        /// </summary>
        /// <param name="paymentCode"></param>
        /// <returns></returns>
        private object GetIDSettleByPaymentCode(string paymentCode)
        {
            // Each rule pattern from RE_PayCode2SettleRule is tested against the payment code, and
            // exactly one must match. No rules at all leaves "undefined", which ends in the "does
            // not exist" error; two matching patterns raise the ambiguity error.
            string settleCode = "undefined";
            var Session = DBSessionFactory.getDBSession();
            var ruleTable = Session.findTable("select SettleStyleCode,PatternMode from RE_PayCode2SettleRule");
            if (ruleTable != null && ruleTable.Count > 0)
            {
                string reg;
                int matched = 0;
                foreach (System.Data.DataRow ruleRow in ruleTable.DataTable.Rows)
                {
                    reg = ruleRow[1].ToString();
                    if (!string.IsNullOrEmpty(reg) && Regex.IsMatch(paymentCode, reg))
                    {
                        settleCode = SafeConvert.SafeString(ruleRow[0].ToString(), "");
                        matched++;
                    }
                }
                if (matched < 1)
                {
                    throw new BusinessException("该付款码不符合已知的各类结算方式，请确认付款码是否正确！");
                }
                if (matched > 1)
                {
                    throw new BusinessException("该付款码匹配多种结算方式，请确认付款码是否正确！");
                }
            }
            if (!settleCode.Equals("undefined", StringComparison.InvariantCultureIgnoreCase))
            {
                // A settlement code with no aa_settleStyle row gives id 0 through SafeInt rather
                // than an exception.
                return SafeConvert.SafeInt(Session.findValue("select id from aa_settleStyle where code='" + EscapeSql(settleCode) + "'"), 0);
            }
            throw new BusinessException("结算方式编码为" + settleCode + "的结算方式档案不存在！");
        }

        /// <summary>
        /// 获取可以退款的第三方退款号(Sql方式)
        /// </summary>
        /// <param name="mutiSettleDetailDTO"></param>
        /// <returns></returns>
        private string GetOutRequestNo(ProjectStorageVoucherMutiSettleDetailDTO mutiSettleDetailDTO)
        {
            // Account number, user id, a timestamp down to fractional seconds and the voucher code
            // are concatenated and hashed. The result is a 32-character hex string that changes on
            // each call.
            StringBuilder str = new StringBuilder();
            str.Append(TPContext.Current.User.AccountNum);
            str.Append('_');
            str.Append(TPContext.Current.User.UserID);
            str.Append('_');
            str.Append(Ufida.T.EAP.DataStruct.TPDateTime.ToString(DateTime.Now, TPDateTime.ToStringStyle.YMDHMSFF));
            str.Append(mutiSettleDetailDTO.ProjectStorageVoucher.Code);

            return EncryptToHash(str.ToString());
        }
        /// <summary>
        /// md5加密
        /// </summary>
        /// <param name="originalText"></param>
        /// <returns></returns>
        private string EncryptToHash(string originalText)
        {
            // MD5 over the text encoded with Encoding.Default, formatted as uppercase hex two
            // characters per byte, so 16 bytes give 32 characters.
            MD5 md5 = MD5.Create();
            StringBuilder hashStr = new StringBuilder();
            byte[] hash = md5.ComputeHash(Encoding.Default.GetBytes(originalText));
            for (int i = 0; i < hash.Length; i++)
            {
                hashStr.Append(hash[i].ToString("X2"));
            }
            return hashStr.ToString();
        }

        /// <summary>
        /// SQL字符串值转义
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Doubles single quotes for embedding in SQL literals: O'Neil becomes O''Neil. Null
            // stays null.
            return value == null ? null : value.Replace("'", "''");
        }
        #region 零售单同步步骤

        /// <summary>
        /// The header insert comes before the detail insert in the same batch, because the detail
        /// SELECT joins AA_DR_MemberRetail on retail id and code to get the new header's id.
        /// </summary>
        private void CreatMemberRetail(Ufida.T.RE.DTO.RetailDTO dto)
        {
            System.Text.StringBuilder strSql = new System.Text.StringBuilder();

            string sqlRetail = this.GetConsumeRetailSQL(dto);
            string sqlRetailDetail = this.GetConsumeRetailDetailSQL(dto);

            strSql.Append(sqlRetail);
            strSql.Append(sqlRetailDetail);

            Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().execute(strSql.ToString());
        }

        private string GetConsumeRetailSQL(Ufida.T.RE.DTO.RetailDTO dto)
        {
            string udf = Ufida.T.SCM.Base.SCMUserDefineField.GetUserDefineFields("Retail", typeof(RetailDTO).Name, String.Empty, string.Empty, UserDefineFieldsEnum.Insert, false, true);
            string udfStr = Ufida.T.SCM.Base.SCMUserDefineField.GetUserDefineFields("Retail", typeof(RetailDTO).Name, "a", ".", UserDefineFieldsEnum.Insert, false, true);

            // Copies the RE_Retail row with the given id into AA_DR_MemberRetail. User-defined
            // field columns are spliced in as {0}, with the matching "a."-prefixed selects as {1}.
            // Consume type "56762", sysId 'RE' and mId 'RE10' are fixed; the maker id goes in
            // unquoted and the maker name quoted.
            return string.Format(@"
                  Insert Into AA_DR_MemberRetail 
                      (code,name,voucherdate,consumeamount,integral,memo,retailid,idperson,idmember,idbusitype,{0} SteadCashIntegral,
                        idstore,consumetype,sysId,mId,storagesettleamount,steadcashamount,givechangeforstorageamount,idmarketingorgan,makerId,maker,payordercode)
                  Select a.code,a.name,a.voucherdate,a.totaltaxamount,a.integral,a.memo,a.id,a.idperson,a.idmember,a.idbusitype,{1} a.SteadCashIntegral,
                        a.idstore,'{2}','RE','RE10',storagesettleamount,a.integralsteadcashamount,a.givechangeforstorageamount,a.idmarketingorgan,{4} ,'{5}',a.payordercode 
                  From  RE_Retail a where id = {3}",
              udf,
              udfStr,
              "56762",
              dto.ID.ToString(),
              dto.UserId,
              dto.UserName);
        }

        private string GetConsumeRetailDetailSQL(Ufida.T.RE.DTO.RetailDTO dto)
        {
            string udf = Ufida.T.SCM.Base.SCMUserDefineField.GetUserDefineFields("Retail", typeof(RetailDetailDTO).Name, String.Empty, string.Empty, UserDefineFieldsEnum.Insert, false, true);
            string udfStr = Ufida.T.SCM.Base.SCMUserDefineField.GetUserDefineFields("Retail", typeof(RetailDetailDTO).Name, "a", ".", UserDefineFieldsEnum.Insert, false, true);

            // Copies every RE_Retail_b line of the retail into AA_DR_MemberRetail_b, linking each
            // line to the member-retail header found by retail id and code. The UDF column list
            // and the prefixed select list fill {0} and {1}.
            return string.Format(
                 @"
                 Insert Into AA_DR_MemberRetail_b 
                        (code,name,quantity,retailprice,memberprice,memberdiscountrate,discountrate,taxprice,retailamount,taxamount,retaildetailid,idinventory,
                        idMemberRetailDTO,promotiontype,freeItem0,freeItem1,freeItem2,freeItem3,freeItem4,freeItem5,freeItem6,freeItem7,freeItem8,freeItem9,{0} 
                        basequantity,subquantity,unitexchangerate,idbaseunit,idsubunit,idunit,detailDiscountAmount,CashSettleAmount,VirtualSettleAmount,idunit2,quantity2)
                Select  a.code,a.name,a.quantity,a.retailprice,a.memberprice,a.memberdiscountrate,a.discountrate,a.taxprice,a.retailamount,a.taxamount,a.id,a.idinventory,
                        e.id,a.promotiontype,a.freeItem0,a.freeItem1,a.freeItem2,a.freeItem3,a.freeItem4,a.freeItem5,a.freeItem6,a.freeItem7,a.freeItem8,a.freeItem9, {1} 
                        a.basequantity,a.subquantity,a.unitexchangerate,a.idbaseunit,a.idsubunit,a.idunit,a.detailDiscountAmount,a.CashSettleAmount,a.VirtualSettleAmount,a.idunit2,a.quantity2
                From    RE_Retail_b a 
                            LEFT JOIN RE_Retail b ON a.idRetailDTO=b.id 
                            LEFT JOIN AA_DR_MemberRetail e ON e.retailid = b.id AND e.code = b.code
                Where   b.id = {2};",
              udf,
              udfStr,
              dto.ID.ToString());
        }
        #endregion
        /// <summary>
        /// 记录次卡储值单日志
        /// </summary>
        /// <remarks>
        /// 储值日志表ME_ProjectStorage_Logs
        /// </remarks>
        public void ProjectStorageLogs(object dtoLog, string action, string error = "")
        {
            // Writes one audit row per call. Known actions, matched after trimming and
            // lower-casing, are "add", "autoaudit", "audit", "use" and "error". Any other action
            // builds no SQL and writes nothing. Every exception, including a DTO of the wrong type
            // for its action, is logged and swallowed, so logging never fails the caller.
            string sql = string.Empty;
            DBSession session = DBSessionFactory.getDBSession();
            try
            {
                if (dtoLog == null || string.IsNullOrEmpty(action))
                {
                    return;
                }
                switch (action.Trim().ToLower())
                {
                    // The add row records member, package and amount, plus one fragment per detail
                    // line. Missing member or package values are formatted as empty; a missing
                    // project shows "--".
                    case "add":
                        action = "新增";
                        ProjectStorageVoucherDTO dtoadd = dtoLog as ProjectStorageVoucherDTO;
                        StringBuilder addStr = new StringBuilder();
                        var addDetailFormat = @"次卡储值会员：{0} 会员卡号：{1} 储值套餐：{2} 套餐编码：{3} 储值金额：{4}";
                        object[] addDetailParams = new object[5];
                        addDetailParams[0] = dtoadd.Member == null ? null : dtoadd.Member.Name;
                        addDetailParams[1] = dtoadd.Member?.Code;
                        addDetailParams[2] = dtoadd.ServiceClass?.Name;
                        addDetailParams[3] = dtoadd.ServiceClass?.Code;
                        addDetailParams[4] = dtoadd.StorageAmount;
                        addStr.AppendLine(string.Format(addDetailFormat, addDetailParams));
                        foreach (ProjectStorageVoucherProjectDetailDTO projectdetail in dtoadd.Details)
                        {
                            addStr.Append(string.Format("储值项目：{0} 项目编码：{1} 单价：{2} 数量：{3} 业务员：{4}",
                                projectdetail.ServiceProject == null ? "--" : projectdetail.ServiceProject.Name,
                                projectdetail.ServiceProject == null ? "--" : projectdetail.ServiceProject.Code,
                                projectdetail.UnitPrice,
                                projectdetail.Quantity,
                                projectdetail.Person?.Name
                                ));
                        }
                        sql = string.Format("insert into ME_ProjectStorage_Logs([ExternalCode],[logAction],[recorddate],[storageamount],[VoucherCode],[maker],[details]) values('{0}','{1}',{2},{3},'{4}','{5}','{6}') ",
                            EscapeSql(dtoadd.ExternalCode),
                            action,
                            Ufida.T.EAP.DataStruct.TPDateTime.ToSQL(DateTime.Now, TPDateTime.ToSQLStyle.Date_Time),
                            dtoadd.StorageAmount,
                            EscapeSql(dtoadd.Code),
                            EscapeSql(dtoadd.Maker),
                            EscapeSql(addStr.ToString()));
                        break;
                    case "autoaudit":
                        action = "自动审核";
                        ProjectStorageVoucherDTO autodto = dtoLog as ProjectStorageVoucherDTO;
                        sql = string.Format("insert into ME_ProjectStorage_Logs([ExternalCode],[logAction],[recorddate],[storageamount],[VoucherCode],[maker],[details]) values('{0}','{1}',{2},{3},'{4}','{5}','{6}') ",
                            EscapeSql(autodto.ExternalCode),
                            action,
                            Ufida.T.EAP.DataStruct.TPDateTime.ToSQL(DateTime.Now, TPDateTime.ToSQLStyle.Date_Time),
                            autodto.StorageAmount,
                            EscapeSql(autodto.Code),
                            EscapeSql(autodto.Maker),
                            string.Empty);
                        break;
                    case "audit":
                        action = "手动审核";
                        ProjectStorageVoucherDTO auditdto = dtoLog as ProjectStorageVoucherDTO;
                        sql = string.Format("insert into ME_ProjectStorage_Logs([ExternalCode],[logAction],[recorddate],[storageamount],[VoucherCode],[maker],[details]) values('{0}','{1}',{2},{3},'{4}','{5}','{6}') ",
                            EscapeSql(auditdto.ExternalCode),
                            action,
                            Ufida.T.EAP.DataStruct.TPDateTime.ToSQL(DateTime.Now, TPDateTime.ToSQLStyle.Date_Time),
                            auditdto.StorageAmount,
                            EscapeSql(auditdto.Code),
                            EscapeSql(auditdto.Maker),
                            string.Empty);
                        break;
                    // The use row expects a ProjectStorageUseData. It lists each package/project
                    // pair with its use quantity and records the current user's person name as
                    // maker; there is no voucher code or amount.
                    case "use":
                        action = "扣次";
                        ProjectStorageUseData usedto = dtoLog as ProjectStorageUseData;
                        var mbr = memberService.FindById(usedto.IdMember);
                        StringBuilder useStr = new StringBuilder();
                        useStr.AppendLine(string.Format(@"会员：{0} 会员编码：{1} ", mbr == null ? null : mbr.Name, mbr?.Code));
                        foreach (PackageInfo package in usedto.PackageInfo)
                        {
                            foreach (ProjectInfo projectdetail in package.ProjectInfo)
                            {
                                useStr.Append(string.Format("使用套餐：{0} 套餐编码：{1} 项目：{2} 项目编码{3} 使用次数：{4} ",
                                package.PackageName,
                                package.PackageCode,
                                projectdetail.ProjectName,
                                projectdetail.ProjectCode,
                                projectdetail.UseQuantity
                                ));
                            }
                        }
                        sql = string.Format("insert into ME_ProjectStorage_Logs([ExternalCode],[logAction],[recorddate],[storageamount],[VoucherCode],[maker],[details]) values(null,'{0}',{1},null,null,'{2}','{3}') ",
                            action,
                            Ufida.T.EAP.DataStruct.TPDateTime.ToSQL(DateTime.Now, TPDateTime.ToSQLStyle.Date_Time),
                            EscapeSql(TPContext.Current.User.PersonName),
                            EscapeSql(useStr.ToString()));
                        break;
                    // Error rows store only the escaped message text in details.
                    case "error":
                        action = "错误";
                        sql = string.Format("insert into ME_ProjectStorage_Logs([ExternalCode],[logAction],[recorddate],[storageamount],[VoucherCode],[maker],[details]) values(null,'{0}',{1},null,null,null,'{2}') ",
                           action,
                           TPDateTime.ToSQL(DateTime.Now, TPDateTime.ToSQLStyle.Date_Time),
                           EscapeSql(error));

                        break;
                }
                if (!string.IsNullOrEmpty(sql))
                {
                    session.execute(sql);
                }
            }
            catch (Exception ex)
            {
                LogContext.MemberLog.Error("次卡储值单日志服务发生错误", ex);

            }
        }
        #region 处理积分
        /// <summary>
        /// 处理本次储值单积分
        /// </summary>
        /// <param name="dto"></param>
        private void CalculateIntegral(ProjectStorageVoucherDTO dto)
        {
            // Points are left unchanged when there is no member or no member type. Otherwise
            // member and project data are reloaded and per-line integral is summed over lines that
            // are not gifts, whose project earns integral and that are not deleted. The sum is
            // multiplied by the member's integral multiple and truncated to the configured
            // precision.
            if (dto.IdMember == null)
                return;
            Ufida.T.ME.Interface.IMemberIntegral objIntegralService = ServiceFactory.getService<Ufida.T.ME.Interface.IMemberIntegral>();

            if (dto.IdMemberType != null)
            {
                SyncNeedfulProperty(dto);
                var integralMultiple = objIntegralService.CalculateMemberIntegralMultiples(dto.VoucherDate, dto.Member);
                decimal ent = 0;
                foreach (var item in dto.Details)
                {
                    ServiceProjectDTO subDto = item.ServiceProject;
                    InventoryDTO inventory = subDto.Inventory;
                    if (item.IsPresent == false && subDto.IsIntegral && item.Status != DTOStatus.Deleted)
                    {
                        // A member type restricted to original-price integral counts only lines
                        // whose Discount equals 1; a null Discount is treated as 1.
                        if (dto.Member.MemberType.OnlyInitPriceIntegral == false
                            || decimal.Compare(decimal.One, SafeConvert.SafeDecimal(item.Discount, decimal.One)) == 0) //仅正常原价消费可获得积分
                        {
                            // Per-line integral is based on the allocated storage amount of the
                            // line, not on its retail price.
                            Decimal storagePrice = item.Amount.GetValueOrDefault();
                            Decimal perIntegral = objIntegralService.CalculatePerDetailIntegral(dto.Member.MemberType, inventory, storagePrice);
                            ent = ent + perIntegral;
                        }
                    }
                }
                //配置项中如果设置积分转换为需要保留0位小数，则不管匹配的会员类型是几位小数，都按0位小数计算。如果设置是保留两位，则按照会员类型的设置
                bool pointKeepDecimal = SCMOption.GetBoolAccValue("ME", "MEIntegralKeepDecimal");                       //配置项是否保留小数
                int precision = SafeConvert.SafeInt(SCMOption.GetAccValue("ME", "MEIntegralKeepDecimalPrecision"), 0); //配置项中会员转换积分保留小数位数
                int retainingBits = pointKeepDecimal ? precision : 0;                                                                       //保留积分小数的位数，默认不保留小数
                // Truncation, not rounding: the product is scaled by 10^digits and cut at the
                // decimal point. With ent 12.3456, multiple 2 and 2 digits: 2469.12 → 2469 →
                // 24.69. With decimals disabled, 24.6912 becomes 24.
                int baseValue = Convert.ToInt32(Math.Pow(10, retainingBits));
                //按照保留位数去舍，而不是四舍五入
                ent = Math.Round(Convert.ToDecimal((ent * integralMultiple * baseValue).ToString().Split('.')[0]) / baseValue, retainingBits, MidpointRounding.AwayFromZero);

                //最终结果
                dto.Points = ent;

            }
        }
        /// <summary>
        /// 同步计算积分所需的会员及项目信息
        /// </summary>
        /// <param name="dto"></param>
        private void SyncNeedfulProperty(ProjectStorageVoucherDTO dto)
        {
            // Replaces Member, the member type when missing, and every detail's ServiceProject and
            // its Inventory with fresh copies; CalculateIntegral reads these without null checks.
            dto.Member = memberService.FindByIdNoAuth(dto.IdMember);

            if (dto.Member.MemberType == null)
            {
                dto.Member.MemberType = memberTypeService.FindById(dto.Member.IdmemberType);
            }
            foreach (ProjectStorageVoucherProjectDetailDTO pd in dto.Details)
            {
                pd.ServiceProject = serviceProject.FindById(pd.IdServiceProject);
                pd.ServiceProject.Inventory = inventoryService.FindById(pd.ServiceProject.IdInventory);
            }
        }

        /// <summary>
        /// 审核时，处理积分单与会员的积分信息
        /// 会员积分流水表
        /// 更新会员档案表的总积分、可用积分、在途积分
        /// </summary>
        /// <param name="dto"></param>
        private void HandleProjectStorageIntegral(ProjectStorageVoucherDTO dto, bool IsAudit = true)
        {
            // Zero or missing Points writes nothing. Otherwise one GUID tags this run's integral
            // row, so the upload step can find exactly that row.
            if (dto.Points == null || dto.Points == 0)
            {
                return;
            }

            string guid = System.Guid.NewGuid().ToString();
            UpdateIntegralDetail(dto, IsAudit, guid);
            HandleUMemberIntegral(dto, guid);
        }
        /// <summary>
        /// 需要维护U会员积分时，上传本次积分明细
        /// </summary>
        /// <param name="dto"></param>
        private void HandleUMemberIntegral(ProjectStorageVoucherDTO dto, string guid)
        {
            // Upload happens only for U-member accounts with a linked member. Failures are logged
            // as serialized JSON and rethrown, which fails the audit or unaudit that triggered
            // them.
            if (IsHandleUmemberIntegral(dto))
            {

                var newDTOPersister = new NewDTOPersister();
                var oql = new OqlCommand();
                oql.WhereOql = "sysGuid='" + guid + "'";
                var detailDTOs = newDTOPersister.Search(new MemberIntegralDetailsDTO(), oql).Cast<MemberIntegralDetailsDTO>().ToList();
                try
                {
                    this.memberService.UpLoadIntegralDetailsDTOs(detailDTOs);
                }
                catch (Exception e)
                {
                    LogContext.MemberLog.Error("项目储值单积分明细上传失败（暂不处理，走调度上传积分明细），失败原因：" + Newtonsoft.Json.JsonConvert.SerializeObject(e));
                    throw e;
                }
            }
        }
        /// <summary>
        /// 判断当前单据需不需要维护U会员的积分，主要条件是账套开启了U会员项目且会员已关联U会员
        /// </summary>
        /// <param name="dto"></param>
        private bool IsHandleUmemberIntegral(ProjectStorageVoucherDTO dto)
        {
            bool isHandle = false;
            if (SCMOption.GetBoolAccValue("ME", "UMember") && dto.Member.Uid > 0)
            {
                isHandle = true;
            }
            return isHandle;
        }

        /// <summary>
        /// 审核时，处理积分单与会员的积分信息
        /// 会员积分流水表
        /// 更新会员档案表的总积分、可用积分、在途积分
        /// </summary>
        /// <param name="dto"></param>
        private void UpdateIntegralDetail(ProjectStorageVoucherDTO dto, bool IsAudit, string guid)
        {
            // Audit posts +Points and unaudit −Points. Example: 20 points gives +20 on audit and
            // −20 on unaudit, and the member's total and balance integral change by that amount
            // either way.
            var integral = SafeConvert.SafeDecimal(IsAudit ? dto.Points : -dto.Points, Decimal.Zero);
            string insertSql = string.Format(@"
                Insert Into AA_DR_MemberIntegralDetails(integraltype, createdate, voucherCode, integral, idmember, maker, integralChangeReason, idmarketingOrgan, sysGuid)
                VALUES ('{0}',{1},'{2}',{3},{4},'{5}','{6}',{7},'{8}');", "56764", Ufida.T.EAP.DataStruct.TPDateTime.ToSQL(DateTime.Now, TPDateTime.ToSQLStyle.DateTime), dto.Code, integral, dto.IdMember, dto.Maker, "项目储值积分", dto.IdMarketingOrgan, guid);
            // On unaudit with U-member handling, a reversing row of type "51154" is inserted so
            // the upload has a record to send. Without U-member handling, the voucher's integral
            // rows are deleted instead; no GUID-tagged row exists then, but no upload is attempted
            // in that case.
            if (!IsAudit)
            {
                if (IsHandleUmemberIntegral(dto))
                {
                    insertSql = string.Format(@"
                    Insert Into AA_DR_MemberIntegralDetails(integraltype, createdate, voucherCode, integral, idmember, maker, integralChangeReason, idmarketingOrgan, sysGuid)
                    VALUES ('{0}',{1},'{2}',{3},{4},'{5}','{6}',{7},'{8}');", "51154", Ufida.T.EAP.DataStruct.TPDateTime.ToSQL(DateTime.Now, TPDateTime.ToSQLStyle.DateTime), dto.Code, integral, dto.IdMember, dto.Maker, "冲销项目储值积分", dto.IdMarketingOrgan, guid);
                }
                else
                {
                    insertSql = string.Format(@"DELETE FROM AA_DR_MemberIntegralDetails WHERE VoucherCode='{0}';", dto.Code);
                }
            }
            var updateSql = string.Format(@"UPDATE AA_DR_Member_Integral SET TotalIntegral=TotalIntegral+{0},BalanceIntegral=BalanceIntegral+{0} WHERE IdMember={1};", integral, dto.IdMember);
            try
            {
                // The detail insert or delete and the balance update go in one batch. A failure is
                // logged with the detail SQL and rethrown.
                DBSessionFactory.getDBSession().executeNonQuery(insertSql + updateSql);
            }
            catch (Exception ex)
            {
                LogContext.MemberLog.Error("处理项目储值单积分失败；对应SQL:" + insertSql, ex);
                throw;
            }
        }
        #endregion
        #endregion
    }
}
