/*
 * Holds one detail line of a split-print piece-wage settlement voucher: employee, team,
 * department, source voucher, production order and report, inventory, routing, process, unit,
 * quantities, labour price and amount. Many related DTOs sit beside a separate object id field.
 * The constructor sets RecordDynamicNullValue. Every setter hands the field name, old value and
 * new value to the inherited ToChanged before storing the new value. Clone makes a new instance
 * through that constructor and switches RecordChange off. It copies the scalar and id fields and
 * clones each non-null related DTO, including the parent voucher. It then copies changed-property
 * names and dynamic properties, and finally restores RecordChange.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.AA.DTO;
using Ufida.T.SM.VoucherSetting.DTO;
/// <summary> 
/// 类名：SplitPrintPieceWageSettleVoucherDetailDTO
/// 描述：不分背景色的计件工资结算单明细表 
/// </summary> 
namespace Ufida.T.PW.DTO
{
    /// <summary>
    /// Serializable so the line can be carried with its parent voucher; the base DTO supplies ID,
    /// Code, Ts, ChangedProperty and the dynamic-property lists used by Clone.
    /// </summary>
    [Serializable()]
    public class SplitPrintPieceWageSettleVoucherDetailDTO : Ufida.T.EAP.Domains.DTO
    {
        //使构造方法可以访问
        public SplitPrintPieceWageSettleVoucherDetailDTO()
        {
            //将其设为true即动态属性的值是null的话也会进行传输
            this.RecordDynamicNullValue = true;
        }

        #region proptery

        /// <summary>
        /// 不分背景色的计件工资结算单
        /// </summary>
        private SplitPrintPieceWageSettleVoucherDTO splitPrintPieceWageSettleVoucher;
        /// <summary>
        /// Back-reference to the voucher that owns this line. Clone gives the copy its own clone of
        /// that voucher, so a cloned line does not point at the original parent object.
        /// </summary>
        public SplitPrintPieceWageSettleVoucherDTO SplitPrintPieceWageSettleVoucher
        {
            get { return this.splitPrintPieceWageSettleVoucher; }
            set
            {
                ToChanged("splitPrintPieceWageSettleVoucher", this.splitPrintPieceWageSettleVoucher, value);
                this.splitPrintPieceWageSettleVoucher = value;
            }
        }

        /// <summary>
        /// 不分背景色的计件工资结算单ID
        /// </summary>
        private object idSplitPrintPieceWageSettleVoucherDTO;
        /// <summary>
        /// The id and the SplitPrintPieceWageSettleVoucher reference are stored separately; setting
        /// one does not update the other.
        /// </summary>
        public object IdSplitPrintPieceWageSettleVoucherDTO
        {
            get { return this.idSplitPrintPieceWageSettleVoucherDTO; }
            set
            {
                ToChanged("idSplitPrintPieceWageSettleVoucherDTO", this.idSplitPrintPieceWageSettleVoucherDTO, value);
                this.idSplitPrintPieceWageSettleVoucherDTO = value;
            }
        }

        /// <summary>
        /// 是否修改变动性数据
        /// </summary>
        private string isNoModify;
        /// <summary>
        /// A string rather than a bool, so any text, including null or empty, is stored as given
        /// without interpretation here.
        /// </summary>
        public string IsNoModify
        {
            get { return this.isNoModify; }
            set
            {
                ToChanged("isNoModify", this.isNoModify, value);
                this.isNoModify = value;
            }
        }

        /// <summary>
        /// 数据来源
        /// </summary>
        private EnumItem dataFrom;
        /// <summary>
        /// Data source and business type are EnumItem values kept as assigned; the class does not
        /// restrict which combinations are allowed.
        /// </summary>
        public EnumItem DataFrom
        {
            get { return this.dataFrom; }
            set
            {
                ToChanged("dataFrom", this.dataFrom, value);
                this.dataFrom = value;
            }
        }

        /// <summary>
        /// 业务类型
        /// </summary>
        private EnumItem businessType;
        public EnumItem BusinessType
        {
            get { return this.businessType; }
            set
            {
                ToChanged("businessType", this.businessType, value);
                this.businessType = value;
            }
        }

        /// <summary>
        /// 员工编码
        /// </summary>
        private string personCode;
        public string PersonCode
        {
            get { return this.personCode; }
            set
            {
                ToChanged("personCode", this.personCode, value);
                this.personCode = value;
            }
        }

        /// <summary>
        /// 员工姓名
        /// </summary>
        private string personName;
        public string PersonName
        {
            get { return this.personName; }
            set
            {
                ToChanged("personName", this.personName, value);
                this.personName = value;
            }
        }

        /// <summary>
        /// 班组
        /// </summary>
        private ProcessTeamDTO processTeam;
        /// <summary>
        /// The team DTO and IdProcessTeam are independent fields. Clone copies the id as it is and
        /// gives the copy a clone of the DTO only when it is non-null.
        /// </summary>
        public ProcessTeamDTO ProcessTeam
        {
            get { return this.processTeam; }
            set
            {
                ToChanged("processTeam", this.processTeam, value);
                this.processTeam = value;
            }
        }

        /// <summary>
        /// 班组ID
        /// </summary>
        private object idProcessTeam;
        public object IdProcessTeam
        {
            get { return this.idProcessTeam; }
            set
            {
                ToChanged("idProcessTeam", this.idProcessTeam, value);
                this.idProcessTeam = value;
            }
        }

        /// <summary>
        /// 部门
        /// </summary>
        private DepartmentDTO department;
        /// <summary>
        /// Same pairing as the team: Department and IdDepartment are not synchronised, and both are
        /// carried into a clone.
        /// </summary>
        public DepartmentDTO Department
        {
            get { return this.department; }
            set
            {
                ToChanged("department", this.department, value);
                this.department = value;
            }
        }

        /// <summary>
        /// 部门ID
        /// </summary>
        private object idDepartment;
        public object IdDepartment
        {
            get { return this.idDepartment; }
            set
            {
                ToChanged("idDepartment", this.idDepartment, value);
                this.idDepartment = value;
            }
        }

        /// <summary>
        /// （源头）单据类型ID
        /// </summary>
        private object idsourceVoucherType;
        /// <summary>
        /// The field name starts with a lower-case "idsource", and that exact spelling is what
        /// ToChanged receives.
        /// </summary>
        public object IdsourceVoucherType
        {
            get { return this.idsourceVoucherType; }
            set
            {
                ToChanged("idsourceVoucherType", this.idsourceVoucherType, value);
                this.idsourceVoucherType = value;
            }
        }

        /// <summary>
        /// 单据类型
        /// </summary>
        private VoucherTypeDTO sourceVoucherType;
        /// <summary>
        /// Clone copies this voucher type by cloning it, while the source voucher and detail ids
        /// below are copied as the same object values.
        /// </summary>
        public VoucherTypeDTO SourceVoucherType
        {
            get { return this.sourceVoucherType; }
            set
            {
                ToChanged("sourceVoucherType", this.sourceVoucherType, value);
                this.sourceVoucherType = value;
            }
        }


        /// <summary>
        /// （源头）单据ID
        /// </summary>
        private object sourceVoucherId;
        public object SourceVoucherId
        {
            get { return this.sourceVoucherId; }
            set
            {
                ToChanged("sourceVoucherId", this.sourceVoucherId, value);
                this.sourceVoucherId = value;
            }
        }

        /// <summary>
        /// （源头）单据明细ID
        /// </summary>
        private object sourceVoucherDetailId;
        public object SourceVoucherDetailId
        {
            get { return this.sourceVoucherDetailId; }
            set
            {
                ToChanged("sourceVoucherDetailId", this.sourceVoucherDetailId, value);
                this.sourceVoucherDetailId = value;
            }
        }

        /// <summary>
        /// 生产订单编码
        /// </summary>
        private string manufactureOrderCode;
        /// <summary>
        /// Each production order and report is described by both a code string and an object id,
        /// both stored as given with no lookup between them.
        /// </summary>
        public string ManufactureOrderCode
        {
            get { return this.manufactureOrderCode; }
            set
            {
                ToChanged("manufactureOrderCode", this.manufactureOrderCode, value);
                this.manufactureOrderCode = value;
            }
        }

        /// <summary>
        /// 生产订单ID
        /// </summary>
        private object manufactureOrderId;
        public object ManufactureOrderId
        {
            get { return this.manufactureOrderId; }
            set
            {
                ToChanged("manufactureOrderId", this.manufactureOrderId, value);
                this.manufactureOrderId = value;
            }
        }

        /// <summary>
        /// 生产报告单编码
        /// </summary>
        private string manufactureReportCode;
        public string ManufactureReportCode
        {
            get { return this.manufactureReportCode; }
            set
            {
                ToChanged("manufactureReportCode", this.manufactureReportCode, value);
                this.manufactureReportCode = value;
            }
        }

        /// <summary>
        /// 生产报告单ID
        /// </summary>
        private object manufactureReportId;
        public object ManufactureReportId
        {
            get { return this.manufactureReportId; }
            set
            {
                ToChanged("manufactureReportId", this.manufactureReportId, value);
                this.manufactureReportId = value;
            }
        }

        /// <summary>
        /// 生产报告单明细ID
        /// </summary>
        private object manufactureReportDetailId;
        public object ManufactureReportDetailId
        {
            get { return manufactureReportDetailId; }
            set
            {
                ToChanged("manufactureReportDetailId", manufactureReportDetailId, value);
                this.manufactureReportDetailId = value;
            }
        }

        /// <summary>
        /// 生产报告单日期
        /// </summary>
        private DateTime manufactureReportDate;
        /// <summary>
        /// A DateTime, so an unset report date reads as DateTime.MinValue instead of null.
        /// </summary>
        public DateTime ManufactureReportDate
        {
            get { return manufactureReportDate; }
            set
            {
                ToChanged("manufactureReportDate", manufactureReportDate, value);
                this.manufactureReportDate = value;
            }
        }

        /// <summary>
        /// 物料
        /// </summary>
        private InventoryDTO inventory;
        /// <summary>
        /// The inventory, routing, process and unit DTOs follow the same pattern: a navigation
        /// object plus a separate Id property, each cloned by Clone only when present.
        /// </summary>
        public InventoryDTO Inventory
        {
            get { return this.inventory; }
            set
            {
                ToChanged("inventory", this.inventory, value);
                this.inventory = value;
            }
        }

        /// <summary>
        /// 物料ID
        /// </summary>
        private object idInventory;
        public object IdInventory
        {
            get { return this.idInventory; }
            set
            {
                ToChanged("idInventory", this.idInventory, value);
                this.idInventory = value;
            }
        }

        /// <summary>
        /// 作业
        /// </summary>
        private RoutingDTO routing;
        public RoutingDTO Routing
        {
            get { return this.routing; }
            set
            {
                ToChanged("routing", this.routing, value);
                this.routing = value;
            }
        }

        /// <summary>
        /// 作业ID
        /// </summary>
        private object idRouting;
        public object IdRouting
        {
            get { return this.idRouting; }
            set
            {
                ToChanged("idRouting", this.idRouting, value);
                this.idRouting = value;
            }
        }

        /// <summary>
        /// 工序
        /// </summary>
        private ProcessDTO process;
        public ProcessDTO Process
        {
            get { return this.process; }
            set
            {
                ToChanged("process", this.process, value);
                this.process = value;
            }
        }

        /// <summary>
        /// 工序ID
        /// </summary>
        private object idProcess;
        public object IdProcess
        {
            get { return this.idProcess; }
            set
            {
                ToChanged("idProcess", this.idProcess, value);
                this.idProcess = value;
            }
        }

        /// <summary>
        /// 工序数计量单位
        /// </summary>
        private EnumItem processNumberBase;
        public EnumItem ProcessNumberBase
        {
            get { return processNumberBase; }
            set
            {
                ToChanged("processNumberBase", this.processNumberBase, value);
                this.processNumberBase = value;
            }
        }

        /// <summary>
        /// 计价单位
        /// </summary>
        private UnitDTO unit;
        public UnitDTO Unit
        {
            get { return this.unit; }
            set
            {
                ToChanged("unit", this.unit, value);
                this.unit = value;
            }
        }

        /// <summary>
        /// 计价单位ID
        /// </summary>
        private object idUnit;
        public object IdUnit
        {
            get { return this.idUnit; }
            set
            {
                ToChanged("idUnit", this.idUnit, value);
                this.idUnit = value;
            }
        }

        /// <summary>
        /// 良品数
        /// </summary>
        private decimal? qualifiedQuantity;
        /// <summary>
        /// Nullable quantities: null means "not supplied", as distinct from 0. No relation between
        /// good, defective and piece quantities is enforced.
        /// </summary>
        public decimal? QualifiedQuantity
        {
            get { return qualifiedQuantity; }
            set
            {
                ToChanged("qualifiedQuantity", this.qualifiedQuantity, value);
                this.qualifiedQuantity = value;
            }
        }

        /// <summary>
        /// 不良品数
        /// </summary>
        private decimal? unQualifiedQuantity;
        public decimal? UnQualifiedQuantity
        {
            get { return unQualifiedQuantity; }
            set
            {
                ToChanged("unQualifiedQuantity", this.unQualifiedQuantity, value);
                this.unQualifiedQuantity = value;
            }
        }

        /// <summary>
        /// 计件工资计算量
        /// </summary>
        private decimal? pieceQuantity;
        /// <summary>
        /// Stored as assigned; the class does not compute it from QualifiedQuantity or
        /// UnQualifiedQuantity.
        /// </summary>
        public decimal? PieceQuantity
        {
            get { return pieceQuantity; }
            set
            {
                ToChanged("pieceQuantity", this.pieceQuantity, value);
                this.pieceQuantity = value;
            }
        }

        /// <summary>
        /// 特殊工资形式
        /// </summary>
        private EnumItem specialWageType;
        public EnumItem SpecialWageType
        {
            get { return this.specialWageType; }
            set
            {
                ToChanged("specialWageType", this.specialWageType, value);
                this.specialWageType = value;
            }
        }

        /// <summary>
        /// 计件工资单价
        /// </summary>
        private decimal? labourPrice;
        /// <summary>
        /// Price and Amount are independent. For example, price 2.5 with piece quantity 10 gives
        /// Amount 25 only if a caller assigns 25, because nothing here multiplies them.
        /// </summary>
        public decimal? LabourPrice
        {
            get { return this.labourPrice; }
            set
            {
                ToChanged("labourPrice", this.labourPrice, value);
                this.labourPrice = value;
            }
        }

        /// <summary>
        /// 计件工资金额
        /// </summary>
        private decimal? amount;
        public decimal? Amount
        {
            get { return this.amount; }
            set
            {
                ToChanged("amount", this.amount, value);
                this.amount = value;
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
        /// 工时数
        /// </summary>
        private decimal? workHour;
        /// <summary>
        /// The hour count and its unit in TimeSheetUnit are separate fields, so the unit must be
        /// read alongside WorkHour to interpret the number.
        /// </summary>
        public decimal? WorkHour
        {
            get { return workHour; }
            set
            {
                ToChanged("workHour", this.workHour, value);
                this.workHour = value;
            }
        }

        /// <summary>
        /// 工时数单位
        /// </summary>
        private EnumItem timeSheetUnit;
        public EnumItem TimeSheetUnit
        {
            get { return this.timeSheetUnit; }
            set
            {
                ToChanged("timeSheetUnit", this.timeSheetUnit, value);
                this.timeSheetUnit = value;
            }
        }
        /// <summary>
        /// 计划跟踪号编码
        /// </summary>
        private string saleOrderCode;
        /// <summary>
        /// Code and id for this reference are two unlinked fields, both copied by Clone.
        /// </summary>
        public string SaleOrderCode
        {
            get { return this.saleOrderCode; }
            set
            {
                ToChanged("saleOrderCode", this.saleOrderCode, value);
                this.saleOrderCode = value;
            }
        }

        /// <summary>
        /// 计划跟踪号ID
        /// </summary>
         private object saleOrderID;
        public object SaleOrderID
        {
            get { return this.saleOrderID; }
            set
            {
                ToChanged("saleOrderID", this.saleOrderID, value);
                this.saleOrderID = value;
            }
        }

        /// <summary>
        /// 计件工资结算单编码
        /// </summary>
        private string wagesSettleVoucherCode;
        /// <summary>
        /// These hold the settlement voucher's code and id as plain values, apart from the
        /// SplitPrintPieceWageSettleVoucher reference; Clone copies them directly.
        /// </summary>
        public string WagesSettleVoucherCode
        {
            get { return wagesSettleVoucherCode; }
            set
            {
                ToChanged("wagesSettleVoucherCode", this.wagesSettleVoucherCode, value);
                this.wagesSettleVoucherCode = value;
            }
        }

        /// <summary>
        /// 计件工资结算单ID
        /// </summary>
        private object wagesSettleVoucherId;
        public object WagesSettleVoucherId
        {
            get { return wagesSettleVoucherId; }
            set
            {
                ToChanged("wagesSettleVoucherId", this.wagesSettleVoucherId, value);
                this.wagesSettleVoucherId = value;
            }
        }

        /// <summary>
        /// 类型
        /// </summary>
        private EnumItem typeOfLabourPriceSource;
        /// <summary>
        /// The getter and the ToChanged call read the field without this., which refers to the same
        /// instance field.
        /// </summary>
        public EnumItem TypeOfLabourPriceSource
        {
            get { return typeOfLabourPriceSource; }
            set
            {
                ToChanged("typeOfLabourPriceSource", typeOfLabourPriceSource, value);
                this.typeOfLabourPriceSource = value;
            }
        }

        /// <summary>
        /// 人工价格方案识别号
        /// </summary>
        private string priceschemeidentificationCode;
        /// <summary>
        /// The string given to ToChanged is the all-lower-case field name
        /// "priceschemeidentificationCode", not the property name.
        /// </summary>
        public string PriceSchemeIdentificationCode
        {
            get { return priceschemeidentificationCode; }
            set
            {
                ToChanged("priceschemeidentificationCode", priceschemeidentificationCode, value);
                this.priceschemeidentificationCode = value;
            }
        }

        #endregion

        #region Clone

        /// <summary>
        /// Returns a copy with its own clones of every non-null related DTO; id fields, strings and
        /// the remaining values are assigned directly.
        /// </summary>
        public override object Clone()
        {
            // Built through the public constructor, so the copy gets RecordDynamicNullValue set to
            // true from the constructor; the source's setting is not read.
            SplitPrintPieceWageSettleVoucherDetailDTO copy = new SplitPrintPieceWageSettleVoucherDetailDTO();
            // Turned off before copying starts, so the property setters used later in this method
            // (DataFrom, TypeOfLabourPriceSource, PriceSchemeIdentificationCode,
            // SplitPrintPieceWageSettleVoucher) run with RecordChange off.
            copy.RecordChange = false;
            copy.ID = this.ID;
            copy.Code = this.Code;
            copy.Ts = this.Ts;
            // From here the fields are assigned directly and bypass ToChanged, except for the few
            // copied through their properties.
            copy.idSplitPrintPieceWageSettleVoucherDTO = this.idSplitPrintPieceWageSettleVoucherDTO;
            copy.isNoModify = this.isNoModify;
            // Goes through the property setter, so ToChanged is called with the copy's initial
            // value and the source's value while RecordChange is off.
            copy.DataFrom = this.DataFrom;
            copy.businessType = this.businessType;
            copy.personCode = this.personCode;
            copy.personName = this.personName;
            copy.idProcessTeam = this.idProcessTeam;
            copy.idDepartment = this.idDepartment;
            copy.idsourceVoucherType = this.idsourceVoucherType;
            copy.sourceVoucherId = this.sourceVoucherId;
            copy.sourceVoucherDetailId = this.sourceVoucherDetailId;
            copy.manufactureOrderId = this.manufactureOrderId;
            copy.manufactureOrderCode = this.manufactureOrderCode;
            copy.manufactureReportDetailId = this.manufactureReportDetailId;
            copy.manufactureReportId = this.manufactureReportId;
            copy.manufactureReportCode = this.manufactureReportCode;
            copy.idInventory = this.idInventory;
            copy.idRouting = this.idRouting;
            copy.idProcess = this.idProcess;
            copy.processNumberBase = this.processNumberBase;
            copy.idUnit = this.idUnit;
            copy.qualifiedQuantity = this.qualifiedQuantity;
            copy.unQualifiedQuantity = this.unQualifiedQuantity;
            copy.pieceQuantity = this.pieceQuantity;
            copy.wagesSettleVoucherId = this.wagesSettleVoucherId;
            copy.wagesSettleVoucherCode = this.wagesSettleVoucherCode;
            copy.manufactureReportDate = this.manufactureReportDate;
            copy.saleOrderCode = this.saleOrderCode;
            copy.saleOrderID = this.saleOrderID;
            copy.specialWageType = this.specialWageType;
            copy.labourPrice = this.labourPrice;
            copy.amount = this.amount;
            copy.memo = this.memo;
            copy.workHour = this.workHour;
            copy.timeSheetUnit = this.timeSheetUnit;
            // These two also use their setters, unlike the direct field copies around them.
            copy.TypeOfLabourPriceSource = this.typeOfLabourPriceSource;
            copy.PriceSchemeIdentificationCode = this.priceschemeidentificationCode;
            // The parent voucher is cloned through the property on both sides. A null parent
            // leaves the copy's parent null, since the setter is not called at all.
            if (this.SplitPrintPieceWageSettleVoucher != null)
                copy.SplitPrintPieceWageSettleVoucher = (SplitPrintPieceWageSettleVoucherDTO)this.SplitPrintPieceWageSettleVoucher.Clone();
            // Each related DTO is cloned only when present; a null leaves the copy's field at its
            // default null, and the matching id field was copied above regardless.
            if (this.processTeam != null)
                copy.processTeam = (ProcessTeamDTO)this.processTeam.Clone();
            if (this.department != null)
                copy.department = (DepartmentDTO)this.department.Clone();
            if (this.sourceVoucherType != null)
                copy.sourceVoucherType = (VoucherTypeDTO)this.sourceVoucherType.Clone();
            if (this.inventory != null)
                copy.inventory = (InventoryDTO)this.inventory.Clone();
            if (this.routing != null)
                copy.routing = (RoutingDTO)this.routing.Clone();
            if (this.process != null)
                copy.process = (ProcessDTO)this.process.Clone();
            // The unit is the last navigation object cloned before the base-class change and
            // dynamic data are copied.
            if (this.unit != null)
                copy.unit = (UnitDTO)this.unit.Clone();      
            // Copied while RecordChange is still off, so the copy starts with exactly the source's
            // list of changed names.
            copy.ChangedProperty.AddRange(this.ChangedProperty);//属性值变更集合
            copy.DynamicPropertyKeys.AddRange(this.DynamicPropertyKeys);//动态属性key集合
            // Values are appended in source order, keeping each at the same index as its key.
            // ICloneable values are cloned, and the rest, including null, are added as the same
            // reference.
            foreach (object value in this.DynamicPropertyValues)//动态属性value集合
            {
                if (value is ICloneable)
                {
                    copy.DynamicPropertyValues.Add(((ICloneable)value).Clone());
                }
                else
                {
                    copy.DynamicPropertyValues.Add(value);
                }
            }
            // Restored only after all copying is done, so the copy ends with the same RecordChange
            // setting as the source.
            copy.RecordChange = this.RecordChange;
            return copy;
        }
        #endregion
    }
}
