/*
 * Holds a piece-wage settlement voucher prepared for split printing. Its header carries voucher,
 * creation, made, audit and give-out dates, person code and name, wage year and month, give-out
 * state, wage total, memo, voucher state, maker, reviser, give-out person and auditor with their
 * IDs, a print count and four flags, plus a list of detail rows. Each setter reports the field
 * name, old value and new value to ToChanged before storing. The Details setter ignores null, so
 * the voucher always keeps a list. Clone copies base values through properties and local values
 * straight into fields, clones each detail row in order, then copies change and dynamic-property
 * data.
 */
using System;
using System.Collections.Generic;

using Ufida.T.EAP.Domains;

namespace Ufida.T.PW.DTO
{
    /// <summary>
    /// 计件工资结算单
    /// </summary>
    [Serializable]
    public class SplitPrintPieceWageSettleVoucherDTO : EAP.Domains.DTO
    {
        /// <summary>
        /// 单据日期
        /// </summary>
        private DateTime voucherDate;
        /// <summary>
        /// 单据日期
        /// </summary>
        public DateTime VoucherDate
        {
            get { return voucherDate; }
            set
            {
                // Non-nullable, as are CreatedTime, MadeDate, AuditedDate and GiveOutDate, so an
                // unset date holds DateTime.MinValue, and a caller tells "not set" from a real
                // date by comparing with that value, not by a null check.
                ToChanged("voucherDate", this.voucherDate, value);
                voucherDate = value;
            }
        }

        /// <summary>
        /// 创建时间
        /// </summary>
        private DateTime createdTime;
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreatedTime
        {
            get { return createdTime; }
            set
            {
                ToChanged("createdTime", this.createdTime, value);
                createdTime = value;
            }
        }

        /// <summary>
        /// 单据号来源
        /// </summary>
        private string sysCode;
        /// <summary>
        /// 单据号来源
        /// </summary>
        public string SysCode
        {
            get { return sysCode; }
            set
            {
                // Reads the bare field rather than this.sysCode; both refer to the same field, and
                // calling ToChanged before the assignment is what supplies the old value.
                ToChanged("sysCode", sysCode, value);
                sysCode = value;
            }
        }

        /// <summary>
        /// 计件类型
        /// </summary>
        private EnumItem pieceType;
        /// <summary>
        /// 计件类型
        /// </summary>
        public EnumItem PieceType
        {
            get { return pieceType; }
            set
            {
                ToChanged("pieceType", this.pieceType, value);
                pieceType = value;
            }
        }

        /// <summary>
        /// 工资期间
        /// </summary>
        private EnumItem wagesPeriodNew;
        /// <summary>
        /// 工资期间
        /// </summary>
        public EnumItem WagesPeriodNew
        {
            get { return wagesPeriodNew; }
            set
            {
                ToChanged("wagesPeriodNew", this.wagesPeriodNew, value);
                wagesPeriodNew = value;
            }
        }

        /// <summary>
        /// 职员编码
        /// </summary>
        private string personCode;
        /// <summary>
        /// 职员编码
        /// </summary>
        public string PersonCode
        {
            get { return personCode; }
            set
            {
                ToChanged("personCode", personCode, value);
                personCode = value;
            }
        }

        /// <summary>
        /// 职员名称
        /// </summary>
        private string personName;
        /// <summary>
        /// 职员名称
        /// </summary>
        public string PersonName
        {
            get { return personName; }
            set
            {
                ToChanged("personName", personName, value);
                personName = value;
            }
        }

        /// <summary>
        /// 工资年度
        /// </summary>
        private int wagesYear;
        /// <summary>
        /// 工资年度
        /// </summary>
        public int WagesYear
        {
            get { return wagesYear; }
            set
            {
                // Plain int, so an unset year or month reads 0; unlike the nullable year and month
                // on the report detail row, this voucher has no separate "no period" value.
                ToChanged("wagesYear", this.wagesYear, value);
                wagesYear = value;
            }
        }

        /// <summary>
        /// 工资月份
        /// </summary>
        private int wagesMonth;
        /// <summary>
        /// 工资月份
        /// </summary>
        public int WagesMonth
        {
            get { return wagesMonth; }
            set
            {
                ToChanged("wagesMonth", wagesMonth, value);
                wagesMonth = value;
            }
        }

        /// <summary>
        /// 是否发放
        /// </summary>
        private EnumItem isGiveOut;
        /// <summary>
        /// 是否发放
        /// </summary>
        public EnumItem IsGiveOut
        {
            get { return isGiveOut; }
            set
            {
                ToChanged("isGiveOut", isGiveOut, value);
                isGiveOut = value;
            }
        }

        /// <summary>
        /// 发放日期
        /// </summary>
        private DateTime giveOutDate;
        /// <summary>
        /// 发放日期
        /// </summary>
        public DateTime GiveOutDate
        {
            get { return giveOutDate; }
            set
            {
                ToChanged("giveOutDate", giveOutDate, value);
                giveOutDate = value;
            }
        }

        /// <summary>
        /// 提成合计
        /// </summary>
        private decimal? wageTotal;
        /// <summary>
        /// 提成合计
        /// </summary>
        public decimal? WageTotal
        {
            get { return wageTotal; }
            set
            {
                // Nullable decimal, so a voucher with no total reads null rather than 0; assigning
                // 125.50 to a fresh voucher makes ToChanged see null as the old value and 125.50
                // as the new one.
                ToChanged("wageTotal", wageTotal, value);
                wageTotal = value;
            }
        }

        /// <summary>
        /// 备注
        /// </summary>
        private string memo;
        /// <summary>
        /// 备注
        /// </summary>
        public string Memo
        {
            get { return memo; }
            set
            {
                ToChanged("memo", memo, value);
                memo = value;
            }
        }

        /// <summary>
        /// 单据状态
        /// </summary>
        private EnumItem voucherState;
        /// <summary>
        /// 单据状态
        /// </summary>
        public EnumItem VoucherState
        {
            get { return voucherState; }
            set
            {
                ToChanged("voucherState", voucherState, value);
                voucherState = value;
            }
        }


        /// <summary>
        /// 制单人
        /// </summary>
        private string maker;

        /// <summary>
        /// 制单人
        /// </summary>
        public string Maker
        {
            get { return maker; }
            set
            {
                ToChanged("maker", this.maker, value);
                maker = value;
            }
        }

        /// <summary>
        /// 制单人ID
        /// </summary>
        private object makerId;

        /// <summary>
        /// 制单人ID
        /// </summary>
        public object MakerId
        {
            get { return makerId; }
            set
            {
                // The maker, reviser, give-out person and auditor IDs are all typed object and
                // stored beside their display-name strings; nothing in this class keeps an ID and
                // its name in step.
                ToChanged("makerId", this.makerId, value);
                makerId = value;
            }
        }

        /// <summary>
        /// 制单日期
        /// </summary>
        private DateTime madeDate;

        /// <summary>
        /// 制单日期
        /// </summary>
        public DateTime MadeDate
        {
            get { return madeDate; }
            set
            {
                ToChanged("madeDate", this.madeDate, value);
                madeDate = value;
            }
        }

        /// <summary>
        /// 审核人
        /// </summary>
        private string reviser;

        /// <summary>
        /// 审核人
        /// </summary>
        public string Reviser
        {
            get { return reviser; }
            set
            {
                ToChanged("reviser", this.reviser, value);
                reviser = value;
            }
        }
        /// <summary>
        /// 审核人ID
        /// </summary>
        private object reviserId;

        /// <summary>
        /// 审核人ID
        /// </summary>
        public object ReviserId
        {
            get { return reviserId; }
            set
            {
                ToChanged("reviserId", this.reviserId, value);
                reviserId = value;
            }
        }

        /// <summary>
        /// 发放人
        /// </summary>
        private string giveOuter;

        /// <summary>
        /// 发放人
        /// </summary>
        public string GiveOuter
        {
            get { return giveOuter; }
            set
            {
                ToChanged("giveOuter", this.giveOuter, value);
                giveOuter = value;
            }
        }

        /// <summary>
        /// 发放人ID
        /// </summary>
        private object giveOuterId;

        /// <summary>
        /// 发放人ID
        /// </summary>
        public object GiveOuterId
        {
            get { return giveOuterId; }
            set
            {
                ToChanged("giveOuterId", this.giveOuterId, value);
                giveOuterId = value;
            }
        }

        /// <summary>
        /// 审核日期
        /// </summary>
        private DateTime auditedDate;

        /// <summary>
        /// 审核日期
        /// </summary>
        public DateTime AuditedDate
        {
            get { return auditedDate; }
            set
            {
                ToChanged("auditedDate", this.auditedDate, value);
                auditedDate = value;
            }
        }

        /// <summary>
        /// 审核发放人
        /// </summary>
        private string auditor;
        /// <summary>
        /// 审核发放人
        /// </summary>
        public string Auditor
        {
            get { return auditor; }
            set
            {
                ToChanged("auditor", auditor, value);
                auditor = value;
            }
        }

        /// <summary>
        ///  审核发放人ID
        /// </summary>
        private object auditorId;
        /// <summary>
        /// 审核发放人ID
        /// </summary>
        public object AuditorId
        {
            get { return auditorId; }
            set
            {
                ToChanged("auditorId", this.auditorId, value);
                auditorId = value;
            }
        }

        /// <summary>
        /// 单据体
        /// </summary>
        private IList<SplitPrintPieceWageSettleVoucherDetailDTO> details = new List<SplitPrintPieceWageSettleVoucherDetailDTO>();
        /// <summary>
        /// 单据体
        /// </summary>
        public IList<SplitPrintPieceWageSettleVoucherDetailDTO> Details
        {
            get { return details; }
            set
            {
                // A null assignment returns before ToChanged is called, so the voucher always
                // keeps a list and Clone can loop over details without a null check.
                if (value == null) return;
                // The old list is handed to ToChanged before the reference is swapped; the new
                // list is stored as given, not copied, so later edits through the caller's
                // reference show up on this voucher.
                ToChanged("details", details, value);
                details = value;
            }
        }

        /// <summary>
        /// 打印次数
        /// </summary>
        private int printCount;
        /// <summary>
        /// 打印次数
        /// </summary>
        public int PrintCount
        {
            get { return printCount; }
            set
            {
                // Stored as assigned; nothing in this class increments it, so whatever code prints
                // the voucher has to set the new count itself.
                ToChanged("printCount", printCount, value);
                printCount = value;
            }
        }

        /// <summary>
        /// 进月处理
        /// </summary>
        private bool isCarriedForwardIn;
        /// <summary>
        /// 进月处理
        /// </summary>
        public bool IsCarriedForwardIn
        {
            get { return isCarriedForwardIn; }
            set
            {
                // This and the three flags below default to false on a new voucher, and Clone
                // writes each one straight into the copy's field.
                ToChanged("isCarriedForwardIn", this.isCarriedForwardIn, value);
                isCarriedForwardIn = value;
            }
        }

        /// <summary>
        /// 反结账
        /// </summary>
        private bool isCarriedForwardOut;
        /// <summary>
        /// 反结账
        /// </summary>
        public bool IsCarriedForwardOut
        {
            get { return isCarriedForwardOut; }
            set
            {
                ToChanged("isCarriedForwardOut", this.isCarriedForwardOut, value);
                isCarriedForwardOut = value;
            }
        }

        /// <summary>
        /// 是否修改编码
        /// </summary>
        private bool isModifiedCode;
        /// <summary>
        /// 是否修改编码
        /// </summary>
        public bool IsModifiedCode
        {
            get { return isModifiedCode; }
            set
            {
                ToChanged("isModifiedCode", isModifiedCode, value);
                isModifiedCode = value;
            }
        }

        /// <summary>
        /// 是否重算
        /// </summary>
        private bool isReCaculate;
        /// <summary>
        /// 是否重算
        /// </summary>
        public bool IsReCaculate
        {
            get { return isReCaculate; }
            set
            {
                ToChanged("isReCaculate", isReCaculate, value);
                isReCaculate = value;
            }
        }

        /// <summary>
        /// 克隆方法
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // The parameterless constructor gives the copy its own empty details list, which the
            // cloned rows are added to below instead of sharing the source's list.
            SplitPrintPieceWageSettleVoucherDTO dto = new SplitPrintPieceWageSettleVoucherDTO();
            // Set before any property setter runs on the copy; the source's value is put back only
            // after ChangedProperty and the dynamic-property data have been copied.
            dto.RecordChange = false;

            // Base-class values go through their properties, while the voucher's own values below
            // are written straight into private fields, so no ToChanged call is made for any of
            // them.
            dto.ID = this.ID;
            dto.Name = this.Name;
            dto.Code = this.Code;
            dto.Ts = this.Ts;
            dto.Updated = this.Updated;
            dto.UpdatedBy = this.UpdatedBy;

            // Direct field copies: a field added to this class needs a line here, or the copy gets
            // the type default (null, 0, false or DateTime.MinValue).
            dto.voucherDate = this.voucherDate;
            dto.createdTime = this.createdTime;
            dto.sysCode = this.sysCode;
            dto.personCode = this.personCode;
            dto.personName = this.personName;
            dto.pieceType = this.pieceType;
            dto.wagesPeriodNew = this.wagesPeriodNew;
            dto.wagesYear = this.wagesYear;
            dto.wagesMonth = this.wagesMonth;
            dto.isGiveOut = this.isGiveOut;
            dto.giveOutDate = this.giveOutDate;
            dto.wageTotal = this.wageTotal;
            dto.memo = this.memo;
            dto.voucherState = this.voucherState;
            dto.maker = this.maker;
            dto.makerId = this.makerId;
            dto.madeDate = this.madeDate;
            dto.reviser = this.reviser;
            dto.reviserId = this.reviserId;
            dto.giveOuter = this.giveOuter;
            dto.giveOuterId = this.giveOuterId;
            dto.auditedDate = this.auditedDate;
            dto.auditor = this.auditor;
            dto.auditorId = this.auditorId;
            // Rows are cloned one by one in list order into dto.details, so adding or removing
            // rows on the copy leaves the source's list unchanged; a row's Clone must return a
            // SplitPrintPieceWageSettleVoucherDetailDTO or the cast throws.
            foreach (SplitPrintPieceWageSettleVoucherDetailDTO detail in this.details)
            {
                dto.details.Add((SplitPrintPieceWageSettleVoucherDetailDTO)detail.Clone());
            }
            // Print count and the four flags are written after the rows; since these field writes
            // call no setter, their order among themselves does not change the result.
            dto.printCount = this.printCount;
            dto.isCarriedForwardIn = this.isCarriedForwardIn;
            dto.isCarriedForwardOut = this.isCarriedForwardOut;
            dto.isModifiedCode = this.isModifiedCode;
            dto.isReCaculate = this.isReCaculate;

            // Appends the source's recorded property names, so the copy reports the same changed
            // properties as the original rather than the fields written above.
            dto.ChangedProperty.AddRange(this.ChangedProperty);
            dto.DynamicPropertyKeys.AddRange(this.DynamicPropertyKeys);
            // Values are added in source order to match the keys appended as one block just
            // before; ICloneable values are cloned, and all others are added as is and so shared
            // with the source.
            foreach (object obj in this.DynamicPropertyValues)
            {
                if (obj is ICloneable)
                {
                    dto.DynamicPropertyValues.Add(((ICloneable)obj).Clone());
                }
                else
                {
                    dto.DynamicPropertyValues.Add(obj);
                }
            }
            // The copy ends with the source's RecordChange value only after all of its data is
            // already in place.
            dto.RecordChange = this.RecordChange;
            return dto;
        }
    }
}
