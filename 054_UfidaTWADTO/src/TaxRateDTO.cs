/*
 * Holds one personal income tax rate table as a serializable DTO: header and audit fields plus
 * FirstDetails, a list of TaxRateDetailDTO bracket rows. Each setter passes the field name, the
 * value still in the field and the new value to the inherited ToChanged before it stores the new
 * value. Clone fills a new instance with RecordChange off, clones the rows and the
 * sales-organization DTO, assigns the rest, and restores RecordChange last. Unlike
 * CloudTaxRateDTO, which keeps every value as a string, this class stores BaseLine as an int and
 * dates as DateTime.
 */
namespace Ufida.T.WA.DTO
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Ufida.T.EAP.Domains;
    using Ufida.T.AA.DTO;
    
    /// <summary>
    /// 个人所得税扣除税率表
    /// </summary>
    [Serializable]
    public class TaxRateDTO : Ufida.T.EAP.Domains.DTO
    {
        #region 字段

        /// <summary>
        /// BaseLine is an int, so a fractional base line cannot be held here, and nothing in this
        /// class checks it against the bracket rows.
        /// </summary>
        private int baseLine;    //所得税起征点
        /// <summary>
        /// The DateTime fields are not nullable and read as DateTime.MinValue until they are set.
        /// </summary>
        private DateTime voucherDate;    //日期
        private string memo;    //备注
        private string maker;    //制单人
        private object makerId;    //制单人
        private DateTime madeDate;    //制单日期
        private string auditor;    //审核人
        private object auditorId;    //审核人
        private DateTime auditedDate;    //审核日期
        private string reviser;    //修改人
        private int printCount;    //打印次数
        /// <summary>
        /// AccountingPeriod and AccountingYear accept any int, because no range check is made.
        /// </summary>
        private int accountingPeriod;    //会计期
        private int accountingYear;    //会计年度
        /// <summary>
        /// This id is kept apart from the marketingOrgan DTO, so setting one leaves the other
        /// unchanged.
        /// </summary>
        private object idmarketingOrgan;    //销售组织
        private MarketingOrganDTO marketingOrgan;    //销售组织
        private EnumItem voucherState;    //单据状态
        private DateTime createdTime;    //创建时间

        #endregion

        #region 属性

        /// <summary>
        /// 所得税起征点
        /// </summary>
        public int BaseLine
        {
            get { return this.baseLine; }
            // ToChanged gets the value still in the field, so the call has to come before the
            // assignment.
            set { this.ToChanged("baseLine", this.baseLine, value); this.baseLine = value; }
        }

        /// <summary>
        /// 日期
        /// </summary>
        public DateTime VoucherDate
        {
            get { return this.voucherDate; }
            set { this.ToChanged("voucherDate", this.voucherDate, value); this.voucherDate = value; }
        }

        /// <summary>
        /// The list is initialized to an empty list and the setter cannot make it null, so Clone
        /// iterates it without a check.
        /// </summary>
        private IList<TaxRateDetailDTO> firstDetails = new List<TaxRateDetailDTO>();

        /// <summary>
        /// 个人所得税扣除税率明细表
        /// </summary>
        public IList<TaxRateDetailDTO> FirstDetails
        {
            get { return this.firstDetails; }
            set
            {
                // A null value is ignored, so the current list stays and no change is recorded.
                if (value == null)
                {
                    return;
                }
                this.ToChanged("firstDetails", this.firstDetails, value);
                // The given list is stored as it is and not copied, so later edits through the
                // caller's reference reach this table.
                this.firstDetails = value;
            }
        }
        /// <summary>
        /// 备注
        /// </summary>
        public string Memo
        {
            get { return this.memo; }
            set { this.ToChanged("memo", this.memo, value); this.memo = value; }
        }

        /// <summary>
        /// 制单人
        /// </summary>
        public string Maker
        {
            get { return this.maker; }
            set { this.ToChanged("maker", this.maker, value); this.maker = value; }
        }

        /// <summary>
        /// 制单人
        /// </summary>
        public object MakerId
        {
            get { return this.makerId; }
            set { this.ToChanged("makerId", this.makerId, value); this.makerId = value; }
        }

        /// <summary>
        /// 制单日期
        /// </summary>
        public DateTime MadeDate
        {
            get { return this.madeDate; }
            set { this.ToChanged("madeDate", this.madeDate, value); this.madeDate = value; }
        }
        /// <summary>
        /// 审核人
        /// </summary>
        public string Auditor
        {
            get { return this.auditor; }
            set { this.ToChanged("auditor", this.auditor, value); this.auditor = value; }
        }

        /// <summary>
        /// 审核人
        /// </summary>
        public object AuditorId
        {
            get { return this.auditorId; }
            set { this.ToChanged("auditorId", this.auditorId, value); this.auditorId = value; }
        }

        /// <summary>
        /// 审核日期
        /// </summary>
        public DateTime AuditedDate
        {
            get { return this.auditedDate; }
            set { this.ToChanged("auditedDate", this.auditedDate, value); this.auditedDate = value; }
        }

        /// <summary>
        /// 修改人
        /// </summary>
        public string Reviser
        {
            get { return this.reviser; }
            set { this.ToChanged("reviser", this.reviser, value); this.reviser = value; }
        }
        /// <summary>
        /// 打印次数
        /// </summary>
        public int PrintCount
        {
            get { return this.printCount; }
            set { this.ToChanged("printCount", this.printCount, value); this.printCount = value; }
        }

        /// <summary>
        /// 会计期
        /// </summary>
        public int AccountingPeriod
        {
            get { return this.accountingPeriod; }
            set { this.ToChanged("accountingPeriod", this.accountingPeriod, value); this.accountingPeriod = value; }
        }

        /// <summary>
        /// 会计年度
        /// </summary>
        public int AccountingYear
        {
            get { return this.accountingYear; }
            set { this.ToChanged("accountingYear", this.accountingYear, value); this.accountingYear = value; }
        }
        /// <summary>
        /// 销售组织
        /// </summary>
        public object IdmarketingOrgan
        {
            get { return this.idmarketingOrgan; }
            set { this.ToChanged("idmarketingOrgan", this.idmarketingOrgan, value); this.idmarketingOrgan = value; }
        }

        /// <summary>
        /// 销售组织
        /// </summary>
        public MarketingOrganDTO MarketingOrgan
        {
            get { return marketingOrgan; }
            set { this.ToChanged("marketingOrgan", this.marketingOrgan, value); this.marketingOrgan = value; }
        }

        /// <summary>
        /// 单据状态
        /// </summary>
        public EnumItem VoucherState
        {
            get { return this.voucherState; }
            set { this.ToChanged("voucherState", this.voucherState, value); this.voucherState = value; }
        }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreatedTime
        {
            get { return this.createdTime; }
            set { this.ToChanged("createdTime", this.createdTime, value); this.createdTime = value; }
        }

        #endregion

        #region 克隆
        /// <summary>
        /// Fields are written directly, so filling the copy calls no setter of this class. The
        /// inherited members are assigned while RecordChange is off.
        /// </summary>
        public override object Clone()
        {
            TaxRateDTO obj = new TaxRateDTO();
            // RecordChange stays off while the copy is filled, and it takes the source's value
            // only after ChangedProperty has been added.
            obj.RecordChange = false;
            obj.ID = this.ID;
            obj.Name = this.Name;
            obj.Code = this.Code;
            obj.Ts = this.Ts;
            obj.Updated = this.Updated;
            obj.UpdatedBy = this.UpdatedBy;
            obj.baseLine = this.baseLine;
            obj.voucherDate = this.voucherDate;
            // Each row goes through TaxRateDetailDTO.Clone, which assigns the source row's
            // WA_TaxRate, so a cloned row points at the same table object as the source row and
            // not at obj.
            foreach (TaxRateDetailDTO item in this.firstDetails)
            {
                obj.firstDetails.Add((TaxRateDetailDTO)item.Clone());
            }
            obj.memo = this.memo;
            obj.maker = this.maker;
            obj.makerId = this.makerId;
            obj.madeDate = this.madeDate;
            obj.auditor = this.auditor;
            obj.auditorId = this.auditorId;
            obj.auditedDate = this.auditedDate;
            obj.reviser = this.reviser;
            obj.printCount = this.printCount;
            obj.accountingPeriod = this.accountingPeriod;
            obj.accountingYear = this.accountingYear;
            obj.idmarketingOrgan = this.idmarketingOrgan;
            // A null marketingOrgan stays null in the copy, while idmarketingOrgan is copied
            // either way.
            if (this.marketingOrgan != null)
            {
                obj.marketingOrgan = (MarketingOrganDTO)this.marketingOrgan.Clone();
            }
            obj.voucherState = this.voucherState;
            obj.createdTime = this.createdTime;
            // The copy starts with the source's changed-property entries and not with an empty
            // list.
            obj.ChangedProperty.AddRange(this.ChangedProperty);
            obj.DynamicPropertyKeys.AddRange(this.DynamicPropertyKeys);
            // The values are appended in source order after the keys, so keys and values stay
            // paired by position, and a null value, which is not ICloneable, is added as null.
            foreach (var item in this.DynamicPropertyValues)
            {
                // 值类型只做了浅复制
                if (item is ICloneable)
                {
                    obj.DynamicPropertyValues.Add(((ICloneable)item).Clone());
                }
                else
                {
                    obj.DynamicPropertyValues.Add(item);
                }
            }
            // This is set last so that the copy ends with the source's RecordChange setting once
            // all copying is done.
            obj.RecordChange = this.RecordChange;
            return obj;
        }
        #endregion
    }
}
