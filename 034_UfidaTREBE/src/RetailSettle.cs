/*
 * Handles loading and saving of a retail settlement voucher on top of the voucher template.
 * Lookups and browse navigation load the voucher, then fill its reference properties. Before
 * create and before update, one shared preparation step does the following: it validates the
 * receiving due date, checks that merged source vouchers have not changed since they were read,
 * and spreads the header wipe change over source lines. It then recomputes changed lines against
 * the old snapshot, sums header totals, and derives the deduction rate, settle state, data source
 * and project. The persister field is shared by lookup and the concurrency check, and Dispose
 * releases it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.BAP.BusinessApplication.Voucher;
using Ufida.T.BAP.BusinessApplication.Util.SyncReference;
using Ufida.T.RE.DTO;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.DataStruct;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.DR.Base;
using Ufida.T.SCM.Base;

namespace Ufida.T.RE.BE
{
    public class RetailSettle : BusinessVoucherTemplate<RetailSettleDTO>, IDisposable
    {
        /// <summary>
        /// Shared by FindById and ConcurrencyValidate; Dispose releases it.
        /// </summary>
        private NewDTOPersister dtoPersister = new NewDTOPersister();

        public override string VoucherTypeCode
        {
            get { return "RE20"; }
        }

        public override string Module
        {
            get
            {
                return "RE";
            }
        }

        /// <summary>
        /// Associations load only when includeAssociation is true. The as cast gives null when the
        /// persister returns nothing of type RetailSettleDTO.
        /// </summary>
        public RetailSettleDTO FindById(object id, bool includeAssociation)
        {

            OqlCommand oqlCmd = new OqlCommand() { IncludeAssociation = includeAssociation };
            return dtoPersister.SearchByID(new RetailSettleDTO(), id, oqlCmd) as RetailSettleDTO;
        }

        /// <summary>
        /// Loads without associations, then lets SyncReferenceHelper fill reference properties,
        /// passing null as the old DTO.
        /// </summary>
        public override RetailSettleDTO FindById(object id)
        {

            RetailSettleDTO voucher = FindById(id, false);
            SyncReferenceHelper.SyncReferenceProperty(voucher, null);
            return voucher;

        }
        /// <summary>
        /// This override and the FindLast, FindNext and FindPrevious overrides query through the
        /// base template, then fill reference properties the same way FindById does.
        /// </summary>
        public override RetailSettleDTO FindFirst(out int totalCount, RetailSettleDTO dto, string whereOql, int standandLevel)
        {
            var voucher = base.FindFirst(out totalCount, dto, whereOql, standandLevel);
            SyncReferenceHelper.SyncReferenceProperty(voucher, null);
            return voucher;
        }
        public override RetailSettleDTO FindLast(out int totalCount, RetailSettleDTO dto, string whereOql, int standandLevel)
        {
            var voucher = base.FindLast(out totalCount, dto, whereOql, standandLevel);
            SyncReferenceHelper.SyncReferenceProperty(voucher, null);
            return voucher;

        }
        public override RetailSettleDTO FindNext(out int totalCount, RetailSettleDTO dto, out int currentIndex, string whereOql, int standandLevel)
        {
            var voucher = base.FindNext(out totalCount, dto, out currentIndex, whereOql, standandLevel);
            SyncReferenceHelper.SyncReferenceProperty(voucher, null);
            return voucher;

        }
        public override RetailSettleDTO FindPrevious(out int totalCount, RetailSettleDTO dto, out int currentIndex, string whereOql, int standandLevel)
        {
            var voucher = base.FindPrevious(out totalCount, dto, out currentIndex, whereOql, standandLevel);
            SyncReferenceHelper.SyncReferenceProperty(voucher, null);
            return voucher;

        }

        /// <summary>
        /// Preparation runs before the base create step, the reverse of OnUpdating. Any non-null
        /// NeedVoucherAudit value, even false, makes the voucher audited during creation, after
        /// which Status is set back to New.
        /// </summary>
        protected override void OnCreating()
        {

            this.BeforeCreateAndUpdate(this.DTO as RetailSettleDTO);
            base.OnCreating();
            if (DTO.GetFieldValue("NeedVoucherAudit") != null)
            {
                base.OnAuditting();
                DTO.Status = DTOStatus.New;
            }

        }

        /// <summary>
        /// Each merged row with a non-empty SourceVoucherTs is checked by the persister against the
        /// stored source voucher. The first change found throws BAP_VoucherConcurrency, and rows
        /// without a timestamp are skipped.
        /// </summary>
        private void ConcurrencyValidate()
        {

            RetailSettleDTO retailSettle = DTO;

            // The probe type picks which source record is checked. RetailDTO is the default, and
            // RetailDetailDTO is used for the store type and data source ids tested below. One
            // instance is reused, with only its ID swapped per row.
            EAP.Domains.DTO detail = new RetailDTO();
            if (retailSettle.Store != null && retailSettle.Store.StoreType.Id == "1613")
            {
                detail = new RetailDetailDTO();
            }
            //会员汇总单的结账单数据源可能来源于门店销售，修改源单时，其是关键字，需要正确的分明细展示类型
            if (retailSettle.Store != null && retailSettle.Store.StoreType.Id == "1612" && retailSettle.DataSource != null)
            {
                if (retailSettle.DataSource.Id == "56369" || retailSettle.DataSource.Id == "56992")
                {
                    detail = new RetailDetailDTO();
                }
            }
            foreach (RetailDetailMergeDTO mergeDetail in retailSettle.MergeReails)
            {
                if (!string.IsNullOrEmpty(mergeDetail.SourceVoucherTs))
                {
                    string ts = mergeDetail.SourceVoucherTs;
                    detail.ID = mergeDetail.SourceVoucherID;
                    if (dtoPersister.IsChangeTest(detail, ts))
                    {
                        throw new BusinessException("BAP_VoucherConcurrency");
                    }

                }
            }
        }
        protected override void OnCreated()
        {
            base.OnCreated();
        }

        protected override void OnUpdating()
        {
            base.OnUpdating();
            this.BeforeCreateAndUpdate(this.DTO as RetailSettleDTO);
        }
        protected override void OnUpdated()
        {
            base.OnUpdated();
        }

        private void BeforeCreateAndUpdate(RetailSettleDTO dto)
        {
            int none = 1;
            // An unset DateTime has year 1, so a blank ReceivingMaturity skips the check. A set
            // date before VoucherDate throws.
            DateTime date = dto.ReceivingMaturity;
            if ((date.Year != 1) && dto.ReceivingMaturity < dto.VoucherDate)
            {
                throw new BusinessException("RE_RetailSettle_00007");//  "收款到期日不能早于单据日期,请重新填写！"
            }
            // Pre-edit snapshot read from a dynamic field; when it is absent it is null and
            // ReWriteTotalSettleAmount changes nothing.
            RetailSettleDTO olddto = dto.GetDynamicFieldValue("__old_dto__") as RetailSettleDTO;



            this.ConcurrencyValidate();//并发性验证

            decimal? tempWipeChange = dto.WipeChange;
            decimal? WipeChange = tempWipeChange ?? 0m;

            // The split below works on absolute values, and sign (-1, 0 or 1) restores the header
            // direction.
            int sign = Math.Sign(tempWipeChange ?? 0m);
            // Spreads WipeChange over non-deleted source lines in TaxAmount order, ascending when
            // positive and descending when negative. Each line absorbs up to its TaxAmount until
            // the remainder fits. With DeductionRate 0, WipeChange 10 and TaxAmounts 4 and 8 give
            // 4, leaving 6 for the second line, and then the loop stops. With rate 0.1 the lines
            // get 3.6 and 5.4, since the remainder still drops by the full 4.
            if (WipeChange != 0)
            {
                dto.Details = WipeChange > 0 ? dto.Details.OrderBy(d => d.TaxAmount).ToList() :
                     dto.Details.OrderByDescending(d => d.TaxAmount).ToList();
                foreach (RetailSettleDetailDTO item in dto.Details)
                {
                    if (item.Status != DTOStatus.Deleted)
                    {
                        if (item.IsSource)
                        {
                            decimal? taxAmount = item.TaxAmount ?? 0m;
                            if (Math.Abs((decimal)taxAmount) >= Math.Abs((decimal)WipeChange))
                            {
                                item.WipeChange = SCMFormat.FormatDecimal(SafeConvert.SafeDecimal(WipeChange * (none - item.DeductionRate), 0), 2);
                                item.TotalSettleAmount = item.WipeChange;
                                break;
                            }
                            else
                            {
                                // E.g. WipeChange -10, TaxAmount -4, rate 0: the line gets 4 * -1
                                // = -4 and the remainder becomes (10 - 4) * -1 = -6.
                                item.WipeChange = SCMFormat.FormatDecimal(SafeConvert.SafeDecimal(Math.Abs((decimal)taxAmount) * (none - item.DeductionRate), 0), 2) * sign;
                                WipeChange = Math.Abs((decimal)WipeChange) - Math.Abs((decimal)taxAmount);
                                WipeChange = WipeChange * sign;
                                item.TotalSettleAmount = item.WipeChange;
                            }
                        }
                    }
                }
            }
            //本期发生、累计发生（补差时取的是明细中的SettleTaxAmount）
            //当零售结账单汇总有零售类型时，重写本期发生，累计发生的实现是分摊，累计发生的分摊跟零售的金额无关，无法转换为正确的累计，要求零售的本期发生=累计发生
            //客户累计发生的正确口径= 零售+非零售的本期发生+补差
            this.ReWriteTotalSettleAmount(olddto, dto);

            decimal? totalSettleAmount = 0;            //本期发生
            decimal? totalAmount = 0;            //含税金额总计
            decimal? totalTaxAmount = 0;            //金额总计
            decimal? totalSettleTax = 0;            //本期应冲销费用
            decimal? totalSettleTaxAmount = 0;            //本期应收费用
            decimal? wipeChange = 0;            //本次核销金额          
            // The header DeductionRate starts as the first detail's rate (0 if null) and becomes
            // null when any non-deleted line differs. For example, rates 0.1, 0.1, 0.2 give null.
            decimal? deductionRate = dto.Details[0].DeductionRate ?? 0m;
            dto.DeductionRate = deductionRate;
            // The sums cover non-deleted lines only, with a null amount counting as 0. New lines
            // also get CreatedTime stamped here.
            foreach (RetailSettleDetailDTO item in dto.Details)
            {
                if (item.Status != DTOStatus.Deleted)
                {
                    totalSettleAmount = totalSettleAmount + (item.SettleAmount ?? 0);//本期发生=目标数量*价格+本次核销+本次结算金额
                    totalAmount = totalAmount + (item.Amount ?? 0);//含税金额
                    totalTaxAmount = totalTaxAmount + (item.TaxAmount ?? 0);//金额
                    totalSettleTax = totalSettleTax + (item.SettleTax ?? 0);//本期应冲销费用
                    totalSettleTaxAmount = totalSettleTaxAmount + (item.SettleTaxAmount ?? 0);//本期应收费用
                    wipeChange = wipeChange + (item.WipeChange ?? 0);//本次核销金额
                    if ((item.DeductionRate ?? 0m) != deductionRate)
                    {
                        dto.DeductionRate = null;
                    }
                    if (item.Status == Ufida.T.EAP.Domains.DTOStatus.New)
                    {
                        item.CreatedTime = DateTime.Now;
                    }

                }


            }
            dto.TotalSettleAmount = totalSettleAmount;     //本期发生=目标数量*价格+本次核销+本次结算金额
            dto.TotalAmount = totalAmount;     //含税金额
            dto.TotalTaxAmount = totalTaxAmount;     //金额
            dto.TotalSettleTax = totalSettleTax;     //本期应冲销费用
            dto.TotalSettleTaxAmount = totalSettleTaxAmount;     //本期应收费用


            // The flag is set when UseStorageAmount is negative, differs in sign from the
            // non-deleted multi-settle total, and is larger in absolute size. A total of 30 with
            // -50 sets it, as does a total of 0 with -50.
            bool mutiamountflag = false;
            decimal? totalsettle = 0;
            foreach (var item in dto.MutiSettleDetails)
            {
                if (item.Status != DTOStatus.Deleted)
                {
                    totalsettle = totalsettle + (item.Amount ?? 0);
                }
            }
            int sign1 = Math.Sign((decimal)totalsettle);
            if ((sign1 != Math.Sign(dto.UseStorageAmount ?? 0m)) && ((dto.UseStorageAmount ?? 0m) < 0) && (Math.Abs((decimal)totalsettle) < Math.Abs(dto.UseStorageAmount ?? 0m)))
            {
                mutiamountflag = true;
            }

            bool par010301 = base.BusinessContext.AuditProcessTable["ARAP01"];
            bool par0301 = base.BusinessContext.AuditProcessTable["ARAP0301"];
            IEnumService srv = ServiceFactory.getService<IEnumService>();

            // The auto-settle step runs only when both the ARAP01 and ARAP0301 entries are false.
            // It is skipped when the flag is set or when TotalSettleTaxAmount and UseStorageAmount
            // are both negative.
            if (par010301 == false && par0301 == false)
            {
                int temp = Math.Sign(dto.TotalSettleTaxAmount ?? 0m);
                if (temp < 0 && (dto.UseStorageAmount ?? 0m) < 0)
                {

                }
                else if (mutiamountflag == false)
                {
                    UserDTO user = ServiceFactory.getService<IUserService>().GetCurrentUser();
                    // This applies to IsAuto vouchers when the current user's MarketingOrgan has
                    // IsHeaderQuaters true. Every detail, deleted ones included, gets
                    // TotalSettleAmount = SettleTaxAmount, and the header takes the Settle state
                    // with NoRetailSettleBackUp set.
                    if (dto.IsAuto == true && user.MarketingOrgan.IsHeaderQuaters == true)
                    {
                        foreach (RetailSettleDetailDTO item in dto.Details)
                        {
                            item.TotalSettleAmount = item.SettleTaxAmount;
                        }
                        dto.IsCancle = srv.getEnumValue("VoucherSettleState", "Settle");

                        //标志：零售结算单中无出库单备份
                        dto.SetFieldValue("NoRetailSettleBackUp", true);//无出库单备份零售结算单
                    }
                }

            }

            if (dto.DataSource == null)
            {
                dto.DataSource = srv.getEnumValue("DataSource", "16");
            }

            // Header Idproject is kept only when all lines share one project: projects 5 and 5
            // give 5, while 5 and 7 give null.
            IList<object> idOfprojects = new List<object>();
            foreach (RetailSettleDetailDTO detail in dto.Details)
            {
                if (detail.Idproject == null && !idOfprojects.Contains(null))
                {
                    idOfprojects.Add(null);
                }
                else
                {
                    int id = Convert.ToInt32(detail.Idproject);
                    if (!idOfprojects.Contains(id))
                    {
                        idOfprojects.Add(id);
                    }
                }
            }
            if (idOfprojects.Count == 1)
            {
                dto.Idproject = idOfprojects[0];
            }
            else
            {
                dto.Idproject = null;
            }
        }

        /// <summary>
        /// Runs only for an edited voucher with no audit process and an old snapshot. A changed
        /// line's TotalSettleAmount becomes old total - old wipe + new wipe, e.g. 100 - 5 + 8 =
        /// 103. It is called after the wipe split, so it reads the new WipeChange and replaces the
        /// value the split wrote.
        /// </summary>
        private void ReWriteTotalSettleAmount(RetailSettleDTO olddto, RetailSettleDTO dto)
        {
            if (!this.HasAuditProcess && olddto != null && dto != null && dto.Status == DTOStatus.Changed)
            {
                foreach (RetailSettleDetailDTO item in dto.Details)
                {
                    if (item.Status == DTOStatus.Changed)
                    {
                        RetailSettleDetailDTO olditem = this.GetWipeChangeByID(olddto, item.ID);
                        if (olditem != null)
                        {
                            item.TotalSettleAmount = (olditem.TotalSettleAmount ?? 0) - (olditem.WipeChange ?? 0) + (item.WipeChange ?? 0);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Linear search by ID using Equals. Returns null when the snapshot is null or lacks the
        /// line, so the caller leaves that line alone.
        /// </summary>
        private RetailSettleDetailDTO GetWipeChangeByID(RetailSettleDTO dto, object itemID)
        {
            if (dto == null)
                return null;

            foreach (RetailSettleDetailDTO detail in dto.Details)
            {
                if (detail.ID.Equals(itemID))
                    return detail;
            }
            return null;
        }

        #region IDisposable 成员

        /// <summary>
        /// 销毁
        /// </summary>
        public void Dispose()
        {
            this.dtoPersister.Dispose();
        }

        #endregion
    }
}
