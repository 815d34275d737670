/*
 * Holds one piece-wage settlement voucher and its detail lines as a serializable DTO built on the
 * platform DTO base class. Each property setter passes the field name, the old value and the new
 * value to the inherited ToChanged, and only then stores the new value. Details starts as an empty
 * list and cannot be set to null through its property. Clone builds an independent copy with
 * RecordChange switched off. It copies the identity and header fields and deep-copies the
 * marketing organisation and every detail line. It then copies the changed-property names and
 * dynamic properties and finally restores RecordChange from the source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.AA.DTO;
 

namespace Ufida.T.PW.DTO
{
    [Serializable()]
    public class PieceWageSettleVoucherDTO : Ufida.T.EAP.Domains.DTO
    {
        #region proptery
        /// <summary>
        /// Created with the object and never replaced by null through Details, so Clone can loop
        /// over it without a null check.
        /// </summary>
        private IList<PieceWageSettleVoucherDetailDTO> details = new List<PieceWageSettleVoucherDetailDTO>();
        public IList<PieceWageSettleVoucherDetailDTO> Details
        {
            get { return details; }
            // Assigning a different list replaces the whole collection; the old list object is
            // handed to ToChanged as the previous value.
            set
            {
                // A null assignment is dropped silently, so the existing list stays in place and
                // ToChanged is not called.
                if (value == null)
                    return;
                // The string passed to ToChanged is the private field name, not the property name;
                // every setter in this class follows that pattern, so renaming a field without its
                // string changes what ToChanged receives.
                ToChanged("details", this.details, value);
                this.details = value;
            }
        }

        /// <summary>
        /// 凭证日期
        /// </summary>
        private DateTime voucherDate;
        /// <summary>
        /// DateTime is a value type, so an unset voucher date reads as DateTime.MinValue rather
        /// than null; the same holds for every DateTime property here.
        /// </summary>
        public DateTime VoucherDate
        {
            get { return voucherDate; }
            set
            {
                ToChanged("voucherDate", this.voucherDate, value);
                this.voucherDate = value;
            }
        }

        /// <summary>
        /// 创建时间
        /// </summary>
        private DateTime createdTime;
        public DateTime CreatedTime
        {
            get { return createdTime; }
            set
            {
                ToChanged("createdTime", this.createdTime, value);
                this.createdTime = value;
            }
        }

        /// <summary>
        /// 系统识别号
        /// </summary>
        private string sysCode;
        public string SysCode
        {
            get { return sysCode; }
            set
            {
                ToChanged("sysCode", this.sysCode, value);
                this.sysCode = value;
            }
        }

        /// <summary>
        /// 单据类型
        /// </summary>
        private EnumItem pWVouType;
        /// <summary>
        /// Voucher type, piece type, wage period, give-out flag and voucher state are EnumItem
        /// values stored exactly as assigned; nothing here checks them against one another.
        /// </summary>
        public EnumItem PWVouType
        {
            get { return pWVouType; }
            set
            {
                ToChanged("pWVouType", this.pWVouType, value);
                this.pWVouType = value;
            }
        }

        /// <summary>
        /// 工资类别
        /// </summary>
        private EnumItem pieceType;
        public EnumItem PieceType
        {
            get { return pieceType; }
            set
            {
                ToChanged("pieceType", this.pieceType, value);
                this.pieceType = value;
            }
        }

        /// <summary>
        /// 工资期间
        /// </summary>
       
        private EnumItem wagesPeriodNew;
         
        public EnumItem WagesPeriodNew
        {
            get { return wagesPeriodNew; }
            set
            {
                ToChanged("wagesPeriodNew", this.wagesPeriodNew, value);
                this.wagesPeriodNew = value;
            }
        }

        /// <summary>
        /// 年
        /// </summary>
        private int wagesYear;
        /// <summary>
        /// No range check is made: any int is stored, and an unset year reads as 0.
        /// </summary>
        public int WagesYear
        {
            get { return wagesYear; }
            set
            {
                ToChanged("wagesYear", this.wagesYear, value);
                this.wagesYear = value;
            }
        }

        /// <summary>
        /// 月
        /// </summary>
        private int wagesMonth;
        /// <summary>
        /// Likewise unchecked, so 0 or 13 are stored as given; the class never derives WagesYear or
        /// WagesMonth from VoucherDate.
        /// </summary>
        public int WagesMonth
        {
            get { return wagesMonth; }
            set
            {
                ToChanged("wagesMonth", this.wagesMonth, value);
                this.wagesMonth = value;
            }
        }

        /// <summary>
        /// 工资是否分发
        /// </summary>
        private EnumItem isGiveOut;
        public EnumItem IsGiveOut
        {
            get { return isGiveOut; }
            set
            {
                ToChanged("isGiveOut", this.isGiveOut, value);
                this.isGiveOut = value;
            }
        }

        /// <summary>
        /// 工资分发日期
        /// </summary>
       
        private DateTime giveOutDate;
         
        /// <summary>
        /// Kept separately from IsGiveOut; setting one does not change the other, so an unset date
        /// stays DateTime.MinValue even when IsGiveOut is set.
        /// </summary>
        public DateTime GiveOutDate
        {
            get { return giveOutDate; }
            set
            {
                ToChanged("giveOutDate", this.giveOutDate, value);
                this.giveOutDate = value;
            }
        }

        /// <summary>
        /// 工资总额
        /// </summary>
        private decimal? wageTotal;
        /// <summary>
        /// Nullable, so "no total" (null) is distinct from a total of 0; the class does not sum the
        /// detail lines into this value.
        /// </summary>
        public decimal? WageTotal
        {
            get { return wageTotal; }
            set
            {
                ToChanged("wageTotal", this.wageTotal, value);
                this.wageTotal = value;
            }
        }

        /// <summary>
        /// 备注
        /// </summary>
        private string memo;
        public string Memo
        {
            get { return memo; }
            set
            {
                ToChanged("memo", this.memo, value);
                this.memo = value;
            }
        }

        /// <summary>
        /// 单据状态
        /// </summary>
        private EnumItem voucherState;
        public EnumItem VoucherState
        {
            get { return voucherState; }
            set
            {
                ToChanged("voucherState", this.voucherState, value);
                this.voucherState = value;
            }
        }

        /// <summary>
        /// 制单人
        /// </summary>
        private string maker;
        public string Maker
        {
            get { return maker; }
            set
            {
                ToChanged("maker", this.maker, value);
                this.maker = value;
            }
        }

        /// <summary>
        /// 制单人ID
        /// </summary>
        private object makerId;
        /// <summary>
        /// Each person field comes as a display string plus an object id; the two are stored
        /// independently, and Clone copies both.
        /// </summary>
        public object MakerId
        {
            get { return makerId; }
            set
            {
                ToChanged("makerId", this.makerId, value);
                this.makerId = value;
            }
        }

        /// <summary>
        /// 制单日期
        /// </summary>
       
        private DateTime madeDate;
         
        public DateTime MadeDate
        {
            get { return madeDate; }
            set
            {
                ToChanged("madeDate", this.madeDate, value);
                this.madeDate = value;
            }
        }

        /// <summary>
        /// 修订人
        /// </summary>
        private string reviser;
        public string Reviser
        {
            get { return reviser; }
            set
            {
                ToChanged("reviser", this.reviser, value);
                this.reviser = value;
            }
        }

        /// <summary>
        /// 修订人ID
        /// </summary>
        private object reviserId;
        public object ReviserId
        {
            get { return reviserId; }
            set
            {
                ToChanged("reviserId", this.reviserId, value);
                this.reviserId = value;
            }
        }

        /// <summary>
        /// 分发人
        /// </summary>
        private string giveOuter;
        public string GiveOuter
        {
            get { return giveOuter; }
            set
            {
                ToChanged("giveOuter", this.giveOuter, value);
                this.giveOuter = value;
            }
        }

        /// <summary>
        /// 分发人ID
        /// </summary>
        private object giveOuterId;
        public object GiveOuterId
        {
            get { return giveOuterId; }
            set
            {
                ToChanged("giveOuterId", this.giveOuterId, value);
                this.giveOuterId = value;
            }
        }

        /// <summary>
        /// 营销组织
        /// </summary>
        private MarketingOrganDTO marketingOrgan;
        /// <summary>
        /// Holds the related organisation DTO; Clone gives the copy its own clone of it rather than
        /// sharing this instance.
        /// </summary>
        public MarketingOrganDTO MarketingOrgan
        {
            get { return marketingOrgan; }
            set
            {
                ToChanged("marketingOrgan", this.marketingOrgan, value);
                this.marketingOrgan = value;
            }
        }

        /// <summary>
        /// 营销组织
        /// </summary>
        private object idMarketingOrgan;
        /// <summary>
        /// Not kept in step with MarketingOrgan: setting either one leaves the other unchanged.
        /// </summary>
        public object IdMarketingOrgan
        {
            get { return idMarketingOrgan; }
            set
            {
                ToChanged("idMarketingOrgan", this.idMarketingOrgan, value);
                this.idMarketingOrgan = value;
            }
        }

        /// <summary>
        /// 审核日期
        /// </summary>
       
        private DateTime auditedDate;
         
        public DateTime AuditedDate
        {
            get { return auditedDate; }
            set
            {
                ToChanged("auditedDate", this.auditedDate, value);
                this.auditedDate = value;
            }
        }

        /// <summary>
        /// 审核时间
        /// </summary>
       
        private DateTime auditedTime;
         
        public DateTime AuditedTime
        {
            get { return auditedTime; }
            set
            {
                ToChanged("auditedTime", this.auditedTime, value);
                this.auditedTime = value;
            }
        }

        /// <summary>
        /// 审核人
        /// </summary>
        private string auditor;
        public string Auditor
        {
            get { return auditor; }
            set
            {
                ToChanged("auditor", this.auditor, value);
                this.auditor = value;
            }
        }

        /// <summary>
        /// 审核人ID
        /// </summary>
        private object auditorId;
        public object AuditorId
        {
            get { return auditorId; }
            set
            {
                ToChanged("auditorId", this.auditorId, value);
                this.auditorId = value;
            }
        }

        /// <summary>
        /// 打印次数
        /// </summary>
        private int printCount;
        /// <summary>
        /// A plain counter; nothing here increments it, so it only changes when a caller assigns a
        /// new value.
        /// </summary>
        public int PrintCount
        {
            get { return printCount; }
            set
            {
                ToChanged("printCount", this.printCount, value);
                this.printCount = value;
            }
        }

        /// <summary>
        /// 是否结转转入
        /// </summary>
        private bool isCarriedForwardIn;
        public bool IsCarriedForwardIn
        {
            get { return isCarriedForwardIn; }
            set
            {
                ToChanged("isCarriedForwardIn", this.isCarriedForwardIn, value);
                this.isCarriedForwardIn = value;
            }
        }

        /// <summary>
        /// 是否结转转出
        /// </summary>
        private bool isCarriedForwardOut;
        public bool IsCarriedForwardOut
        {
            get { return isCarriedForwardOut; }
            set
            {
                ToChanged("isCarriedForwardOut", this.isCarriedForwardOut, value);
                this.isCarriedForwardOut = value;
            }
        }

        /// <summary>
        /// 是否修改计价方案识别号
        /// </summary>
        private bool isModifiedCode;
        public bool IsModifiedCode
        {
            get { return isModifiedCode; }
            set
            {
                ToChanged("isModifiedCode", this.isModifiedCode, value);
                this.isModifiedCode = value;
            }
        }

        /// <summary>
        /// 是否重新计算工时和总价
        /// </summary>
        private bool isReCaculate;
        public bool IsReCaculate
        {
            get { return isReCaculate; }
            set
            {
                ToChanged("isReCaculate", this.isReCaculate, value);
                this.isReCaculate = value;
            }
        }
        #endregion

        #region Clone 方法

        /// <summary>
        /// Produces a copy whose detail list and marketing organisation are new objects, so
        /// changing those parts on the copy leaves this instance alone.
        /// </summary>
        public override object Clone()
        {
            PieceWageSettleVoucherDTO copy = new PieceWageSettleVoucherDTO();
            // Switched off before anything is copied and restored only at the end, so any setter
            // run during the copy runs with RecordChange off.
            copy.RecordChange = false;
            // Identity and audit fields come from the base class and are copied through their
            // properties before this class's own fields.
            copy.ID = this.ID;
            copy.Name = this.Name;
            copy.Code = this.Code;
            copy.Ts = this.Ts;
            copy.Updated = this.Updated;
            copy.UpdatedBy = this.UpdatedBy;

            // The class's own fields are written directly rather than through the setters, so
            // ToChanged is not called for them.
            copy.voucherDate = this.voucherDate;
            copy.createdTime = this.createdTime;
            copy.sysCode = this.sysCode;
            copy.pWVouType = this.pWVouType;
            copy.pieceType = this.pieceType;
            copy.wagesPeriodNew = this.wagesPeriodNew;
            copy.wagesYear = this.wagesYear;
            copy.wagesMonth = this.wagesMonth;
            copy.isGiveOut = this.isGiveOut;
            copy.giveOutDate = this.giveOutDate;
            copy.wageTotal = this.wageTotal;
            copy.memo = this.memo;
            copy.voucherState = this.voucherState;
            copy.maker = this.maker;
            copy.makerId = this.makerId;
            copy.madeDate = this.madeDate;
            copy.reviser = this.reviser;
            copy.reviserId = this.reviserId;
            copy.giveOuter = this.giveOuter;
            copy.giveOuterId = this.giveOuterId;
            // When the source has no organisation, the copy keeps its default null.
            if (this.marketingOrgan != null)
                copy.marketingOrgan = (MarketingOrganDTO)this.marketingOrgan.Clone();
            copy.idMarketingOrgan = this.idMarketingOrgan;
            copy.auditedDate = this.auditedDate;
            copy.auditedTime = this.auditedTime;
            copy.auditor = this.auditor;
            copy.auditorId = this.auditorId;
            // The copy's constructor already made an empty list, so each detail's clone is
            // appended to it in source order. An empty source list leaves the copy with an empty
            // list.
            foreach (PieceWageSettleVoucherDetailDTO detail in this.details)
            {
                copy.details.Add((PieceWageSettleVoucherDetailDTO)detail.Clone());
            }
            copy.printCount = this.printCount;
            copy.isCarriedForwardIn = this.isCarriedForwardIn;
            copy.isCarriedForwardOut = this.isCarriedForwardOut;
            copy.isModifiedCode = this.isModifiedCode;
            copy.isReCaculate = this.isReCaculate;
            // Carries over the names already marked as changed, so the copy reports the same
            // pending changes as the source.
            copy.ChangedProperty.AddRange(this.ChangedProperty);
            copy.DynamicPropertyKeys.AddRange(this.DynamicPropertyKeys);
            // Each value is appended at the same position it has in the source list, keeping it
            // aligned with the key copied at that index.
            foreach (object value in this.DynamicPropertyValues)
            {
                // ICloneable values are cloned. Any other value, including null, is added as the
                // same reference, so a mutable non-cloneable value is shared between source and
                // copy.
                if (value is ICloneable)
                {
                    copy.DynamicPropertyValues.Add(((ICloneable)value).Clone());
                }
                else
                {
                    copy.DynamicPropertyValues.Add(value);
                }
            }
            // Restored last, after ChangedProperty and the dynamic properties are in place.
            copy.RecordChange = this.RecordChange;
            return copy;
        }
        #endregion
    }
}
