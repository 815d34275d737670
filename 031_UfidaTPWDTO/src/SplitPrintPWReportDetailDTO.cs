/*
 * Holds one printable piece-wage report detail row. It extends the settlement voucher detail with
 * voucher-header values (dates, voucher code, maker, piece type, wage period, wage year and month,
 * time sheet unit), eight header user-defined strings, a reference to its summary report and that
 * report's ID. Every setter calls ToChanged with the lowercase field name, the current value and
 * the incoming value, and only then stores the new value. Clone builds a fresh instance with
 * RecordChange off, copies inherited and local values, and clones each non-null related object. It
 * then appends the source's change and dynamic-property data and puts back the source's
 * RecordChange setting.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.AA.DTO;
using Ufida.T.PBC.DTO;

using Ufida.T.SM.VoucherSetting.DTO;

namespace Ufida.T.PW.DTO
{
    /// <summary>
    /// 计件工资报表明细
    /// </summary>
    [Serializable]
    public class SplitPrintPWReportDetailDTO : PieceWageSettleVoucherDetailDTO
    {
        /// <summary>
        /// Runs for every new instance, including the copy built in Clone, so
        /// RecordDynamicNullValue is already true before any value is copied; Clone itself never
        /// copies this flag from the source.
        /// </summary>
        public SplitPrintPWReportDetailDTO()
        {
            this.RecordDynamicNullValue = true;
        }

        /// <summary>
        /// 计件工资报表
        /// </summary>
        private SplitPrintPWSumReportDTO splitPrintPWSumReport;
        /// <summary>
        /// 计件工资报表
        /// </summary>
        public SplitPrintPWSumReportDTO SplitPrintPWSumReport
        {
            // Clone never assigns this reference on the copy, so a cloned row is not attached to
            // any summary report until a caller sets it.
            get { return splitPrintPWSumReport; }
            set
            {
                // ToChanged must come before the assignment because it is handed
                // this.splitPrintPWSumReport while that still holds the old report; every setter
                // in this class keeps the same order.
                ToChanged("splitPrintPWSumReport", this.splitPrintPWSumReport, value);
                splitPrintPWSumReport = value;
            }
        }


        /// <summary>
        /// 计件工资报表ID
        /// </summary>
        private object idSplitPrintPWSumReportDTO;
        /// <summary>
        /// 计件工资报表ID
        /// </summary>
        public object IdSplitPrintPWSumReportDTO
        {
            // Like SplitPrintPWSumReport, this ID is not carried over by Clone, so a copy holds
            // null here; typed object, it stores whatever key type the caller assigns.
            get { return idSplitPrintPWSumReportDTO; }
            set
            {
                ToChanged("idSplitPrintPWSumReportDTO", this.idSplitPrintPWSumReportDTO, value);
                idSplitPrintPWSumReportDTO = value;
            }
        }


        /// <summary>
        /// 计件工资类型
        /// </summary>
        private EnumItem pWVouType;
        /// <summary>
        /// 计件工资类型
        /// </summary>
        public EnumItem PWVouType
        {
            get { return pWVouType; }
            set
            {
                ToChanged("pWVouType", this.pWVouType, value);
                pWVouType = value;
            }
        }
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
                ToChanged("voucherDate", this.voucherDate, value);
                // DateTime is a value type, so a row whose voucher date was never set reads
                // DateTime.MinValue rather than null, unlike the nullable WagesYear and WagesMonth
                // below.
                voucherDate = value;
            }
        }

        /// <summary>
        /// 单据号
        /// </summary>
        private string voucherCode;
        /// <summary>
        /// 单据号
        /// </summary>
        public string VoucherCode
        {
            get { return voucherCode; }
            set
            {
                ToChanged("voucherCode", voucherCode, value);
                voucherCode = value;
            }
        }

        /// <summary>
        /// 创建时间
        /// </summary>
        private string createdTime;
        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreatedTime
        {
            get { return createdTime; }
            set
            {
                // Held as text, as is AuditedDate below, so no date parsing or formatting happens
                // in this class; whatever string is assigned is stored as given.
                ToChanged("createdTime", this.createdTime, value);
                createdTime = value;
            }
        }

        /// <summary>
        /// 审核日期
        /// </summary>
        private string auditedDate;
        /// <summary>
        /// 审核日期
        /// </summary>
        public string AuditedDate
        {
            get { return auditedDate; }
            set
            {
                ToChanged("auditedDate", this.auditedDate, value);
                auditedDate = value;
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
                ToChanged("maker", maker, value);
                maker = value;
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
        /// 工资年
        /// </summary>
        private int? wagesYear;
        /// <summary>
        /// 工资年
        /// </summary>
        public int? WagesYear
        {
            get { return wagesYear; }
            set
            {
                // Nullable, so a row can carry no wage year at all; ToChanged then sees
                // transitions such as null to a number or a number back to null.
                ToChanged("wagesYear", wagesYear, value);
                wagesYear = value;
            }
        }

        /// <summary>
        /// 工资月
        /// </summary>
        private int? wagesMonth;
        /// <summary>
        /// 工资月
        /// </summary>
        public int? WagesMonth
        {
            get { return wagesMonth; }
            set
            {
                ToChanged("wagesMonth", wagesMonth, value);
                wagesMonth = value;
            }
        }

        /// <summary>
        /// 工时工序单元
        /// </summary>
        private string timeSheetUnitName;
        /// <summary>
        /// 工时工序单元
        /// </summary>
        public string TimeSheetUnitName
        {
            get { return timeSheetUnitName; }
            set
            {
                ToChanged("timeSheetUnitName", timeSheetUnitName, value);
                timeSheetUnitName = value;
            }
        }

        /// <summary>
        /// 表头附加项1字符型
        /// </summary>
        private string headpriuserdefnvc1;
        public string Headpriuserdefnvc1
        {
            get { return headpriuserdefnvc1; }
            set
            {
                // The header user-defined values come in four pairs, one text and one decm member
                // per index; the decm members are typed string here, so any numeric parsing
                // happens wherever they are filled or read.
                ToChanged("headpriuserdefnvc1", headpriuserdefnvc1, value);
                headpriuserdefnvc1 = value;
            }
        }

        /// <summary>
        /// 表头附加项1数值型
        /// </summary>
        private string headpriuserdefdecm1;
        public string Headpriuserdefdecm1
        {
            get { return headpriuserdefdecm1; }
            set
            {
                ToChanged("headpriuserdefdecm1", headpriuserdefdecm1, value);
                headpriuserdefdecm1 = value;
            }
        }

        /// <summary>
        /// 表头附加项2字符型
        /// </summary>
        private string headpriuserdefnvc2;
        public string Headpriuserdefnvc2
        {
            get { return headpriuserdefnvc2; }
            set
            {
                ToChanged("headpriuserdefnvc2", headpriuserdefnvc2, value);
                headpriuserdefnvc2 = value;
            }
        }

        /// <summary>
        /// 表头附加项2数值型
        /// </summary>
        private string headpriuserdefdecm2;
        public string Headpriuserdefdecm2
        {
            get { return headpriuserdefdecm2; }
            set
            {
                ToChanged("headpriuserdefdecm2", headpriuserdefdecm2, value);
                headpriuserdefdecm2 = value;
            }
        }

        /// <summary>
        /// 表头附加项3字符型
        /// </summary>
        private string headpriuserdefnvc3;
        public string Headpriuserdefnvc3
        {
            get { return headpriuserdefnvc3; }
            set
            {
                ToChanged("headpriuserdefnvc3", headpriuserdefnvc3, value);
                headpriuserdefnvc3 = value;
            }
        }

        /// <summary>
        /// 表头附加项3数值型
        /// </summary>
        private string headpriuserdefdecm3;
        public string Headpriuserdefdecm3
        {
            get { return headpriuserdefdecm3; }
            set
            {
                ToChanged("headpriuserdefdecm3", headpriuserdefdecm3, value);
                headpriuserdefdecm3 = value;
            }
        }

        /// <summary>
        /// 表头附加项4字符型
        /// </summary>
        private string headpriuserdefnvc4;
        public string Headpriuserdefnvc4
        {
            get { return headpriuserdefnvc4; }
            set
            {
                ToChanged("headpriuserdefnvc4", headpriuserdefnvc4, value);
                headpriuserdefnvc4 = value;
            }
        }

        /// <summary>
        /// 表头附加项4数值型
        /// </summary>
        private string headpriuserdefdecm4;
        public string Headpriuserdefdecm4
        {
            get { return headpriuserdefdecm4; }
            set
            {
                ToChanged("headpriuserdefdecm4", headpriuserdefdecm4, value);
                headpriuserdefdecm4 = value;
            }
        }

        /// <summary>
        /// 克隆方法
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // Built through the constructor, so the copy starts with RecordDynamicNullValue true
            // and every local field at its default before copying begins.
            SplitPrintPWReportDetailDTO dto = new SplitPrintPWReportDetailDTO();
            // Switched off before the property setters below run on the copy; the source's own
            // setting is put back only at the end, after its ChangedProperty list has been
            // appended.
            dto.RecordChange = false;
            dto.ID = this.ID;

            // Header-level values go through the property setters as plain assignments, so any
            // reference-typed value among them is shared with the source rather than cloned.
            dto.Code = this.Code;
            dto.Ts = this.Ts;
            dto.PWVouType = this.PWVouType;
            dto.VoucherDate = this.VoucherDate;
            dto.VoucherCode = this.VoucherCode;
            dto.CreatedTime = this.CreatedTime;
            dto.AuditedDate = this.AuditedDate;
            dto.PieceType = this.PieceType;
            dto.WagesPeriodNew = this.WagesPeriodNew;
            dto.WagesYear = this.WagesYear;
            dto.WagesMonth = this.WagesMonth;
            dto.TimeSheetUnitName = this.TimeSheetUnitName;
            dto.IsNoModify = this.IsNoModify;
            dto.IdProject = this.IdProject;

            // Values inherited from PieceWageSettleVoucherDetailDTO are assigned the same way; a
            // property added to the base class needs a matching line here, or the copy keeps that
            // property's default value.
            dto.DataFrom = this.DataFrom;
            dto.BusinessType = this.BusinessType;
            dto.IdPerson = this.IdPerson;
            dto.IdProcessTeam = this.IdProcessTeam;
            dto.IdDepartment = this.IdDepartment;
            dto.IdEquipment = this.IdEquipment;
            dto.IdsourceVoucherType = this.IdsourceVoucherType;
            dto.SourceVoucherId = this.SourceVoucherId;
            dto.SourceVoucherDetailId = this.SourceVoucherDetailId;
            dto.SourceVoucherTs = this.SourceVoucherTs;
            dto.SourceVoucherDetailTs = this.SourceVoucherDetailTs;
            dto.SelectSeqNum = this.SelectSeqNum;
            dto.ManufactureOrderId = this.ManufactureOrderId;
            dto.ManufactureOrderCode = this.ManufactureOrderCode;
            dto.ManufactureReportDetailId = this.ManufactureReportDetailId;
            dto.ManufactureReportTeamDetailId = this.ManufactureReportTeamDetailId;
            dto.ManufactureReportId = this.ManufactureReportId;
            dto.ManufactureReportCode = this.ManufactureReportCode;
            dto.IdInventory = this.IdInventory;
            dto.IdRouting = this.IdRouting;
            dto.IdProcess = this.IdProcess;
            dto.ProcessNumberBase = this.ProcessNumberBase;
            dto.IdUnit = this.IdUnit;
            dto.QualifiedQuantity = this.QualifiedQuantity;
            dto.UnQualifiedQuantity = this.UnQualifiedQuantity;
            dto.PieceQuantity = this.PieceQuantity;
            dto.WagesSettleVoucherId = this.WagesSettleVoucherId;
            dto.WagesSettleVoucherCode = this.WagesSettleVoucherCode;
            dto.ManufactureReportDate = this.ManufactureReportDate;
            dto.SaleOrderCode = this.SaleOrderCode;
            dto.SaleOrderID = this.SaleOrderID;
            dto.SpecialWageType = this.SpecialWageType;
            dto.LabourPrice = this.LabourPrice;
            dto.Amount = this.Amount;
            dto.Memo = this.Memo;
            dto.IsUseProcessSubUnit = this.IsUseProcessSubUnit;
            dto.WorkHour = this.WorkHour;
            dto.TimeSheetUnit = this.TimeSheetUnit;
            dto.TypeOfLabourPriceSource = this.TypeOfLabourPriceSource;
            dto.PriceSchemeIdentificationCode = this.PriceSchemeIdentificationCode;
            dto.Maker = this.Maker;

            // The four pairs of header user-defined strings are copied last among the plain
            // values; their order relative to the other assignments has no effect on the result.
            dto.Headpriuserdefnvc1 = this.Headpriuserdefnvc1;
            dto.Headpriuserdefdecm1 = this.Headpriuserdefdecm1;
            dto.Headpriuserdefnvc2 = this.Headpriuserdefnvc2;
            dto.Headpriuserdefdecm2 = this.Headpriuserdefdecm2;
            dto.Headpriuserdefnvc3 = this.Headpriuserdefnvc3;
            dto.Headpriuserdefdecm3 = this.Headpriuserdefdecm3;
            dto.Headpriuserdefnvc4 = this.Headpriuserdefnvc4;
            dto.Headpriuserdefdecm4 = this.Headpriuserdefdecm4;


            // Each related object is cloned only when present and cast back to its DTO type, so a
            // null navigation stays null on the copy, and a Clone that returns any other type
            // makes the cast throw InvalidCastException.
            if (this.PieceWageSettleVoucher != null)
            {
                dto.PieceWageSettleVoucher = (PieceWageSettleVoucherDTO)this.PieceWageSettleVoucher.Clone();
            }
            if (this.Project != null)
            {
                dto.Project = (ProjectDTO)this.Project.Clone();
            }
            if (this.Person != null)
            {
                dto.Person = (PersonDTO)this.Person.Clone();
            }
            if (this.ProcessTeam != null)
            {
                dto.ProcessTeam = (ProcessTeamDTO)this.ProcessTeam.Clone();
            }
            if (this.Department != null)
            {
                dto.Department = (DepartmentDTO)this.Department.Clone();
            }
            if (this.Equipment != null)
            {
                dto.Equipment = (EquipmentDTO)this.Equipment.Clone();
            }
            if (this.SourceVoucherType != null)
            {
                dto.SourceVoucherType = (VoucherTypeDTO)this.SourceVoucherType.Clone();
            }
            if (this.Inventory != null)
            {
                dto.Inventory = (InventoryDTO)this.Inventory.Clone();
            }
            if (this.Routing != null)
            {
                dto.Routing = (RoutingDTO)this.Routing.Clone();
            }
            if (this.Process != null)
            {
                dto.Process = (ProcessDTO)this.Process.Clone();
            }
            if (this.Unit != null)
            {
                dto.Unit = (UnitDTO)this.Unit.Clone();
            }
            // The source's recorded property names are appended only after all setters have run on
            // the copy, so the copy carries the source's list in the source's order.
            dto.ChangedProperty.AddRange(this.ChangedProperty);
            // Keys go in as one block and values one at a time in the loop below, both in source
            // order, so the nth key still lines up with the nth value on the copy.
            dto.DynamicPropertyKeys.AddRange(this.DynamicPropertyKeys);
            foreach (object obj in this.DynamicPropertyValues)
            {
                // Values implementing ICloneable get their own copy; any other value is added as
                // is, so a mutable object that is not ICloneable ends up shared between source and
                // copy.
                if (obj is ICloneable)
                {
                    dto.DynamicPropertyValues.Add(((ICloneable)obj).Clone());
                }
                else
                {
                    dto.DynamicPropertyValues.Add(obj);
                }
            }
            // The copy's RecordChange becomes the source's value only here, after every copied
            // value and list entry is already in place.
            dto.RecordChange = this.RecordChange;
            // Returned as object to match the override; callers cast it back, as the summary
            // report's Clone does for each detail row.
            return dto;
        }
    }
}
