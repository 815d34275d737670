/*
 * Holds one detail row of a piece-wage settlement voucher: a link back to the header, archive
 * references (project, person, process team, department, equipment, inventory, routing, process,
 * unit), links to the source voucher, piece order and work report, and the row's quantities,
 * price, amount and work hours. Every property setter passes the backing field's name, the old
 * value and the new value to the inherited ToChanged before it stores the value. Clone builds a
 * separate copy for the base DTO machinery, deep-copying the referenced archive DTOs and carrying
 * over the change list and dynamic properties.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.AA.DTO;
using Ufida.T.SM.VoucherSetting.DTO;

namespace Ufida.T.PW.DTO
{
    /// <summary>
    /// [Serializable] lets runtime serialization include this type; every non-null field, including
    /// the referenced archive DTOs and EnumItem values, then has to be serializable too, or
    /// serializing the row fails.
    /// </summary>
    [Serializable]
    public class PieceWageSettleVoucherDetailDTO : Ufida.T.EAP.Domains.DTO
    {
        /// <summary>
        /// Runs the base constructor first, then sets the inherited RecordDynamicNullValue flag to
        /// true; Clone builds its copy through this constructor, so every copy gets true whatever
        /// the source's flag is.
        /// </summary>
        public PieceWageSettleVoucherDetailDTO() : base()
        {
            RecordDynamicNullValue = true;
        }

        #region 表头
        /// <summary>
        /// 表头
        /// </summary>
        private PieceWageSettleVoucherDTO pieceWageSettleVoucher;
        /// <summary>
        /// Setting the header object does not touch IdPieceWageSettleVoucherDTO, nor the reverse;
        /// the same holds for every object-and-id pair here (Project/IdProject, Person/IdPerson and
        /// so on), so callers keep each pair consistent themselves.
        /// </summary>
        public PieceWageSettleVoucherDTO PieceWageSettleVoucher
        {
            get
            {
                return this.pieceWageSettleVoucher;
            }
            set
            {
                // ToChanged gets the current value before the field is overwritten; with the two
                // lines swapped it would receive the new value as both old and new. The first
                // argument is the backing field's name, not the property name.
                ToChanged("pieceWageSettleVoucher", this.pieceWageSettleVoucher, value);
                this.pieceWageSettleVoucher = value;
            }
        }

        /// <summary>
        /// 表头标识
        /// </summary>
        private object idPieceWageSettleVoucherDTO;
        /// <summary>
        /// 表头标识
        /// </summary>
        public object IdPieceWageSettleVoucherDTO
        {
            get
            {
                return idPieceWageSettleVoucherDTO;
            }
            set
            {
                // The identifier is typed object, so whatever key the caller assigns is stored and
                // reported as is; Clone copies this reference and does not clone it.
                ToChanged("idPieceWageSettleVoucherDTO", this.idPieceWageSettleVoucherDTO, value);
                this.idPieceWageSettleVoucherDTO = value;
            }
        }
        #endregion

        /// <summary>
        /// 是否发生改变
        /// </summary>
        private string isNoModify;
        /// <summary>
        /// 是否发生改变
        /// </summary>
        public string IsNoModify
        {
            get
            {
                return isNoModify;
            }
            set
            {
                // IsNoModify is a string, not a bool, so a row that never set it holds null rather
                // than false; this class does not interpret the value.
                ToChanged("isNoModify", this.isNoModify, value);
                this.isNoModify = value;
            }
        }

        #region 项目
        /// <summary>
        /// 项目档案
        /// </summary>
        private ProjectDTO project;
        /// <summary>
        /// 项目档案
        /// </summary>
        public ProjectDTO Project
        {
            // When Project is non-null, Clone deep-copies it through ProjectDTO.Clone, so a cloned
            // row never shares this archive object with its source.
            get
            {
                return project;
            }
            set
            {
                ToChanged("project", this.project, value);
                this.project = value;
            }
        }

        /// <summary>
        /// 项目档案标识
        /// </summary>
        private object idProject;
        /// <summary>
        /// 项目档案标识
        /// </summary>
        public object IdProject
        {
            get
            {
                return idProject;
            }
            set
            {
                ToChanged("idProject", idProject, value);
                idProject = value;
            }
        }
        #endregion
        /// <summary>
        /// 单据来源
        /// </summary>
        private EnumItem dataFrom;
        /// <summary>
        /// 单据来源
        /// </summary>
        public EnumItem DataFrom
        {
            get
            {
                return dataFrom;
            }
            set
            {
                // DataFrom and BusinessType hold EnumItem values; this class never checks which
                // item is stored, so any EnumItem, or null, is accepted.
                ToChanged("dataFrom", this.dataFrom, value);
                this.dataFrom = value;
            }
        }

        /// <summary>
        /// 单据类型
        /// </summary>
        private EnumItem businessType;
        /// <summary>
        /// 单据类型
        /// </summary>
        public EnumItem BusinessType
        {
            get
            {
                return businessType;
            }
            set
            {
                ToChanged("businessType", this.businessType, value);
                this.businessType = value;
            }
        }

        #region 人员
        /// <summary>
        /// 人员档案
        /// </summary>
        private PersonDTO person;
        /// <summary>
        /// 人员档案
        /// </summary>
        public PersonDTO Person
        {
            get
            {
                return person;
            }
            set
            {
                ToChanged("person", this.person, value);
                this.person = value;
            }
        }

        /// <summary>
        /// 人员档案标识
        /// </summary>
        private object idPerson;
        /// <summary>
        /// 人员档案标识
        /// </summary>
        public object IdPerson
        {
            get
            {
                return idPerson;
            }
            set
            {
                ToChanged("idPerson", idPerson, value);
                idPerson = value;
            }
        }
        #endregion

        #region 工段
        /// <summary>
        /// 工段档案
        /// </summary>
        private ProcessTeamDTO processTeam;
        /// <summary>
        /// 工段档案
        /// </summary>
        public ProcessTeamDTO ProcessTeam
        {
            get
            {
                return processTeam;
            }
            set
            {
                ToChanged("processTeam", this.processTeam, value);
                this.processTeam = value;
            }
        }

        /// <summary>
        /// 工段档案标识
        /// </summary>
        private object idProcessTeam;
        /// <summary>
        /// 工段档案标识
        /// </summary>
        public object IdProcessTeam
        {
            get
            {
                return idProcessTeam;
            }
            set
            {
                ToChanged("idProcessTeam", idProcessTeam, value);
                idProcessTeam = value;
            }
        }
        #endregion

        #region 工作中心
        /// <summary>
        /// 工作中心档案
        /// </summary>
        private DepartmentDTO department;
        /// <summary>
        /// 工作中心档案
        /// </summary>
        public DepartmentDTO Department
        {
            get
            {
                return department;
            }
            set
            {
                ToChanged("department", this.department, value);
                this.department = value;
            }
        }

        /// <summary>
        /// 工作中心档案标识
        /// </summary>
        private object idDepartment;
        /// <summary>
        /// 工作中心档案标识
        /// </summary>
        public object IdDepartment
        {
            get
            {
                return idDepartment;
            }
            set
            {
                ToChanged("idDepartment", idDepartment, value);
                idDepartment = value;
            }
        }
        #endregion
        /// <summary>
        /// 设备档案
        /// </summary>
        private EquipmentDTO equipment;
        /// <summary>
        /// 设备档案
        /// </summary>
        public EquipmentDTO Equipment
        {
            get
            {
                return equipment;
            }
            set
            {
                ToChanged("equipment", this.equipment, value);
                this.equipment = value;
            }
        }

        /// <summary>
        /// 设备档案标识
        /// </summary>
        private object idEquipment;
        /// <summary>
        /// 设备档案标识
        /// </summary>
        public object IdEquipment
        {
            get
            {
                return idEquipment;
            }
            set
            {
                ToChanged("idEquipment", idEquipment, value);
                idEquipment = value;
            }
        }

        /// <summary>
        /// 源单类型标识
        /// </summary>
        private object idsourceVoucherType;
        /// <summary>
        /// 源单类型标识
        /// </summary>
        public object IdsourceVoucherType
        {
            get
            {
                return idsourceVoucherType;
            }
            set
            {
                // The name reported to ToChanged is "idsourceVoucherType" with a lower-case s,
                // matching the field, so anything keyed on these names must use that exact
                // spelling.
                ToChanged("idsourceVoucherType", idsourceVoucherType, value);
                idsourceVoucherType = value;
            }
        }

        /// <summary>
        /// 源单类型
        /// </summary>
        private VoucherTypeDTO sourceVoucherType;
        /// <summary>
        /// 源单类型
        /// </summary>
        public VoucherTypeDTO SourceVoucherType
        {
            get
            {
                return sourceVoucherType;
            }
            set
            {
                // In Clone the source voucher type object is deep-copied with
                // VoucherTypeDTO.Clone, while its id idsourceVoucherType is copied as a shared
                // reference.
                ToChanged("sourceVoucherType", this.sourceVoucherType, value);
                this.sourceVoucherType = value;
            }
        }

        /// <summary>
        /// 源单标识
        /// </summary>
        private object sourceVoucherId;
        /// <summary>
        /// 源单标识
        /// </summary>
        public object SourceVoucherId
        {
            get
            {
                return sourceVoucherId;
            }
            set
            {
                // SourceVoucherId and SourceVoucherDetailId identify the source voucher and its
                // detail row; together with the two timestamp strings below they form the source
                // link, which Clone copies unchanged.
                ToChanged("sourceVoucherId", sourceVoucherId, value);
                sourceVoucherId = value;
            }
        }

        /// <summary>
        /// 源单分录标识
        /// </summary>
        private object sourceVoucherDetailId;
        /// <summary>
        /// 源单分录标识
        /// </summary>
        public object SourceVoucherDetailId
        {
            get
            {
                return sourceVoucherDetailId;
            }
            set
            {
                ToChanged("sourceVoucherDetailId", sourceVoucherDetailId, value);
                sourceVoucherDetailId = value;
            }
        }

        /// <summary>
        /// 源单时间戳
        /// </summary>
        private string sourceVoucherTs;
        /// <summary>
        /// 源单时间戳
        /// </summary>
        public string SourceVoucherTs
        {
            get
            {
                return sourceVoucherTs;
            }
            set
            {
                // Both source timestamps are kept as strings; they are copied into a clone but
                // never compared or parsed in this class.
                ToChanged("sourceVoucherTs", this.sourceVoucherTs, value);
                this.sourceVoucherTs = value;
            }
        }

        /// <summary>
        /// 源单分录时间戳
        /// </summary>
        private string sourceVoucherDetailTs;
        /// <summary>
        /// 源单分录时间戳
        /// </summary>
        public string SourceVoucherDetailTs
        {
            get
            {
                return sourceVoucherDetailTs;
            }
            set
            {
                ToChanged("sourceVoucherDetailTs", this.sourceVoucherDetailTs, value);
                this.sourceVoucherDetailTs = value;
            }
        }

        #region 计件单
        /// <summary>
        /// 计件单号
        /// </summary>
        private string manufactureOrderCode;
        /// <summary>
        /// 计件单号
        /// </summary>
        public string ManufactureOrderCode
        {
            get
            {
                return manufactureOrderCode;
            }
            set
            {
                // The piece order code and ManufactureOrderId are separate fields; setting the
                // code does not look up or change the id.
                ToChanged("manufactureOrderCode", manufactureOrderCode, value);
                manufactureOrderCode = value;
            }
        }

        /// <summary>
        /// 计件单标识
        /// </summary>
        private object manufactureOrderId;
        /// <summary>
        /// 计件单标识
        /// </summary>
        public object ManufactureOrderId
        {
            get
            {
                return manufactureOrderId;
            }
            set
            {
                ToChanged("manufactureOrderId", manufactureOrderId, value);
                manufactureOrderId = value;
            }
        }
        #endregion

        #region 报工单
        /// <summary>
        /// 报活单编号
        /// </summary>
        private string manufactureReportCode;
        /// <summary>
        /// 报活单编号
        /// </summary>
        public string ManufactureReportCode
        {
            get
            {
                return manufactureReportCode;
            }
            set
            {
                // The report fields identify the work report, its detail row and its process-team
                // detail row; Clone copies all three ids and the report code as they are.
                ToChanged("manufactureReportCode", manufactureReportCode, value);
                manufactureReportCode = value;
            }
        }

        /// <summary>
        /// 报活单标识
        /// </summary>
        private object manufactureReportId;
        /// <summary>
        /// 报活单标识
        /// </summary>
        public object ManufactureReportId
        {
            get
            {
                return manufactureReportId;
            }
            set
            {
                ToChanged("manufactureReportId", manufactureReportId, value);
                manufactureReportId = value;
            }
        }

        /// <summary>
        /// 报活单分录标识
        /// </summary>
        private object manufactureReportDetailId;
        /// <summary>
        /// 报活单分录标识
        /// </summary>
        public object ManufactureReportDetailId
        {
            get
            {
                return manufactureReportDetailId;
            }
            set
            {
                ToChanged("manufactureReportDetailId", manufactureReportDetailId, value);
                manufactureReportDetailId = value;
            }
        }

        /// <summary>
        /// 报活工段分录标识
        /// </summary>
        private object manufactureReportTeamDetailId;
        /// <summary>
        /// 报活工段分录标识
        /// </summary>
        public object ManufactureReportTeamDetailId
        {
            get
            {
                return manufactureReportTeamDetailId;
            }
            set
            {
                ToChanged("manufactureReportTeamDetailId", manufactureReportTeamDetailId, value);
                manufactureReportTeamDetailId = value;
            }
        }
        #endregion

        #region 计件工资根据工段分录完工量分摊保存在表体，需要显示时分摊时使用
        /// <summary>
        /// 选择工段分摊时序号
        /// </summary>
        private int? selectSeqNum = 0;
        /// <summary>
        /// 选择工段分摊时序号
        /// </summary>
        public int? SelectSeqNum
        {
            // selectSeqNum starts at 0 rather than null through its field initializer, which runs
            // before the constructor and never calls ToChanged; assigning null later is allowed
            // and goes through ToChanged like any other value.
            get
            {
                return selectSeqNum;
            }
            set
            {
                ToChanged("selectSeqNum", this.selectSeqNum, value);
                this.selectSeqNum = value;
            }
        }

        #endregion

        /// <summary>
        /// 报工日期
        /// </summary>
        private DateTime manufactureReportDate;
        /// <summary>
        /// 报工日期
        /// </summary>
        public DateTime ManufactureReportDate
        {
            // ManufactureReportDate is a non-nullable DateTime, so a row whose date was never set
            // reads DateTime.MinValue rather than null.
            get
            {
                return manufactureReportDate;
            }
            set
            {
                ToChanged("manufactureReportDate", this.manufactureReportDate, value);
                this.manufactureReportDate = value;
            }
        }

        #region 物料
        /// <summary>
        /// 物料档案
        /// </summary>
        private InventoryDTO inventory;
        /// <summary>
        /// 物料档案
        /// </summary>
        public InventoryDTO Inventory
        {
            get
            {
                return inventory;
            }
            set
            {
                ToChanged("inventory", this.inventory, value);
                this.inventory = value;
            }
        }

        /// <summary>
        /// 物料档案标识
        /// </summary>
        private object idInventory;
        /// <summary>
        /// 物料档案标识
        /// </summary>
        public object IdInventory
        {
            get
            {
                return idInventory;
            }
            set
            {
                ToChanged("idInventory", idInventory, value);
                idInventory = value;
            }
        }
        #endregion
        #region 工艺路线
        /// <summary>
        /// 工艺路线档案
        /// </summary>
        private RoutingDTO routing;
        /// <summary>
        /// 工艺路线档案
        /// </summary>
        public RoutingDTO Routing
        {
            get
            {
                return routing;
            }
            set
            {
                ToChanged("routing", this.routing, value);
                this.routing = value;
            }
        }

        /// <summary>
        /// 工艺路线档案标识
        /// </summary>
        private object idRouting;
        /// <summary>
        /// 工艺路线档案标识
        /// </summary>
        public object IdRouting
        {
            get
            {
                return idRouting;
            }
            set
            {
                ToChanged("idRouting", idRouting, value);
                idRouting = value;
            }
        }
        #endregion
        #region 工序
        /// <summary>
        /// 工序档案
        /// </summary>
        private ProcessDTO process;
        /// <summary>
        /// 工序档案
        /// </summary>
        public ProcessDTO Process
        {
            get
            {
                return process;
            }
            set
            {
                // ProcessNumberBase below is an EnumItem kept beside the process archive; this
                // class does not read it when quantities or amounts are set.
                ToChanged("process", this.process, value);
                this.process = value;
            }
        }

        /// <summary>
        /// 工序档案标识
        /// </summary>
        private object idProcess;
        /// <summary>
        /// 工序档案标识
        /// </summary>
        public object IdProcess
        {
            get
            {
                return idProcess;
            }
            set
            {
                ToChanged("idProcess", idProcess, value);
                idProcess = value;
            }
        }

        /// <summary>
        /// 工序基数位置
        /// </summary>
        private EnumItem processNumberBase;
        /// <summary>
        /// 工序基数位置
        /// </summary>
        public EnumItem ProcessNumberBase
        {
            get
            {
                return processNumberBase;
            }
            set
            {
                ToChanged("processNumberBase", this.processNumberBase, value);
                this.processNumberBase = value;
            }
        }
        #endregion
        #region 工价来源
        /// <summary>
        /// 工价来源类型
        /// </summary>
        private EnumItem typeOfLabourPriceSource;
        /// <summary>
        /// 工价来源类型
        /// </summary>
        public EnumItem TypeOfLabourPriceSource
        {
            get
            {
                return typeOfLabourPriceSource;
            }
            set
            {
                // The labour price source type is an EnumItem and PriceSchemeIdentificationCode is
                // a plain string; neither is checked against the other here.
                ToChanged("typeOfLabourPriceSource", typeOfLabourPriceSource, value);
                typeOfLabourPriceSource = value;
            }
        }


        /// <summary>
        /// 工价方案标识编码
        /// </summary>
        private string priceschemeidentificationCode;
        /// <summary>
        /// 工价方案标识编码
        /// </summary>
        public string PriceSchemeIdentificationCode
        {
            // The property is PriceSchemeIdentificationCode, but the backing field and the name
            // passed to ToChanged are "priceschemeidentificationCode" in lower case; Clone assigns
            // it through this property's setter.
            get
            {
                return priceschemeidentificationCode;
            }
            set
            {
                ToChanged("priceschemeidentificationCode", priceschemeidentificationCode, value);
                priceschemeidentificationCode = value;
            }
        }
        #endregion
        #region 工序计价单位

        /// <summary>
        /// 是否启用工序子单位
        /// </summary>
        private bool isUseProcessSubUnit;
        /// <summary>
        /// 是否启用工序子单位
        /// </summary>
        public bool IsUseProcessSubUnit
        {
            // A plain bool defaults to false, so a row that never set this flag looks the same as
            // one explicitly set to false.
            get
            {
                return isUseProcessSubUnit;
            }
            set
            {
                ToChanged("isUseProcessSubUnit", this.isUseProcessSubUnit, value);
                this.isUseProcessSubUnit = value;
            }
        }

        /// <summary>
        /// 工序计件单位
        /// </summary>
        private UnitDTO unit;
        /// <summary>
        /// 工序计件单位
        /// </summary>
        public UnitDTO Unit
        {
            get
            {
                return unit;
            }
            set
            {
                ToChanged("unit", unit, value);
                unit = value;
            }
        }

        /// <summary>
        /// 工序计价单位档案标识
        /// </summary>
        private object idUnit;
        /// <summary>
        /// 工序计价单位档案标识
        /// </summary>
        public object IdUnit
        {
            get
            {
                return idUnit;
            }
            set
            {
                ToChanged("idUnit", idUnit, value);
                idUnit = value;
            }
        }
        #endregion
        /// <summary>
        /// 合格量
        /// </summary>
        private decimal? qualifiedQuantity;
        /// <summary>
        /// 合格量
        /// </summary>
        public decimal? QualifiedQuantity
        {
            // QualifiedQuantity, UnQualifiedQuantity and PieceQuantity are nullable decimals where
            // null means not filled in; no setter here rejects negatives or derives one quantity
            // from another.
            get
            {
                return qualifiedQuantity;
            }
            set
            {
                ToChanged("qualifiedQuantity", qualifiedQuantity, value);
                qualifiedQuantity = value;
            }
        }

        /// <summary>
        /// 不合格量
        /// </summary>
        private decimal? unQualifiedQuantity;
        /// <summary>
        /// 不合格量
        /// </summary>
        public decimal? UnQualifiedQuantity
        {
            get
            {
                return unQualifiedQuantity;
            }
            set
            {
                ToChanged("unQualifiedQuantity", unQualifiedQuantity, value);
                unQualifiedQuantity = value;
            }
        }

        /// <summary>
        /// 核算数量
        /// </summary>
        private decimal? pieceQuantity;
        /// <summary>
        /// 核算数量
        /// </summary>
        public decimal? PieceQuantity
        {
            get
            {
                return pieceQuantity;
            }
            set
            {
                ToChanged("pieceQuantity", pieceQuantity, value);
                pieceQuantity = value;
            }
        }

        /// <summary>
        /// 特殊计件工资类型
        /// </summary>
        private EnumItem specialWageType;
        /// <summary>
        /// 特殊计件工资类型
        /// </summary>
        public EnumItem SpecialWageType
        {
            get
            {
                return specialWageType;
            }
            set
            {
                // SpecialWageType is a separate EnumItem; setting it changes no price, quantity or
                // amount in this class.
                ToChanged("specialWageType", specialWageType, value);
                specialWageType = value;
            }
        }

        /// <summary>
        /// 单价
        /// </summary>
        private decimal? labourPrice;
        /// <summary>
        /// 单价
        /// </summary>
        public decimal? LabourPrice
        {
            get
            {
                return labourPrice;
            }
            set
            {
                // Amount is never computed from LabourPrice and a quantity here: changing
                // PieceQuantity from 100 to 120 leaves Amount at its old value until a caller sets
                // a new one.
                ToChanged("labourPrice", labourPrice, value);
                labourPrice = value;
            }
        }
        /// <summary>
        /// 金额
        /// </summary>
        private decimal? amount;
        /// <summary>
        /// 金额
        /// </summary>
        public decimal? Amount
        {
            get
            {
                return amount;
            }
            set
            {
                ToChanged("amount", amount, value);
                amount = value;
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
            get
            {
                return memo;
            }
            set
            {
                ToChanged("memo", memo, value);
                memo = value;
            }
        }

        /// <summary>
        /// 销售订单code
        /// </summary>
        private string saleOrderCode;
        /// <summary>
        /// 销售订单code
        /// </summary>
        public string SaleOrderCode
        {
            get
            {
                return saleOrderCode;
            }
            set
            {
                // The sale order code and ID, like the wage settlement voucher code and id below,
                // are two separate fields, each with its own ToChanged report.
                ToChanged("saleOrderCode", saleOrderCode, value);
                saleOrderCode = value;
            }
        }

        /// <summary>
        /// 销售订单标识
        /// </summary>
        private object saleOrderID;
        /// <summary>
        /// 销售订单标识
        /// </summary>
        public object SaleOrderID
        {
            get
            {
                return saleOrderID;
            }
            set
            {
                ToChanged("saleOrderID", saleOrderID, value);
                saleOrderID = value;
            }
        }

        /// <summary>
        /// 工资结算单code
        /// </summary>
        private string wagesSettleVoucherCode;
        /// <summary>
        /// 工资结算单code
        /// </summary>
        public string WagesSettleVoucherCode
        {
            get
            {
                return wagesSettleVoucherCode;
            }
            set
            {
                // WagesSettleVoucherCode and WagesSettleVoucherId start as null; Clone copies
                // both, so a cloned row keeps any link to a wage settlement voucher.
                ToChanged("wagesSettleVoucherCode", wagesSettleVoucherCode, value);
                wagesSettleVoucherCode = value;
            }
        }

        /// <summary>
        /// 工资结算单标识
        /// </summary>
        private object wagesSettleVoucherId;
        /// <summary>
        /// 工资结算单标识
        /// </summary>
        public object WagesSettleVoucherId
        {
            get
            {
                return wagesSettleVoucherId;
            }
            set
            {
                ToChanged("wagesSettleVoucherId", wagesSettleVoucherId, value);
                wagesSettleVoucherId = value;
            }
        }

        /// <summary>
        /// 工时
        /// </summary>
        private decimal? workHour;
        /// <summary>
        /// 工时
        /// </summary>
        public decimal? WorkHour
        {
            get
            {
                return workHour;
            }
            set
            {
                // The unit of WorkHour is held in TimeSheetUnit; this class neither converts
                // WorkHour between units nor checks that TimeSheetUnit is set when WorkHour is.
                ToChanged("workHour", workHour, value);
                workHour = value;
            }
        }

        /// <summary>
        /// 工时单位
        /// </summary>
        private EnumItem timeSheetUnit;
        /// <summary>
        /// 工时单位
        /// </summary>
        public EnumItem TimeSheetUnit
        {
            get
            {
                return timeSheetUnit;
            }
            set
            {
                ToChanged("timeSheetUnit", timeSheetUnit, value);
                timeSheetUnit = value;
            }
        }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // The copy is built through the constructor, so before any field is copied it already
            // has RecordDynamicNullValue true and selectSeqNum 0; RecordChange is switched off at
            // once and set back only at the end.
            PieceWageSettleVoucherDetailDTO cloneOut = new PieceWageSettleVoucherDetailDTO();
            cloneOut.RecordChange = false;
            // ID, Code and Ts come from the base DTO and are copied first, so the copy has the
            // same identity and timestamp as the source.
            cloneOut.ID = ID;
            cloneOut.Code = Code;
            cloneOut.Ts = Ts;

            // Ids, codes, strings, numbers, dates and EnumItem values are written straight to the
            // backing fields, so ToChanged is not called for them, and any object they refer to,
            // such as an id or an EnumItem, is shared with the source.
            cloneOut.idPieceWageSettleVoucherDTO = idPieceWageSettleVoucherDTO;
            cloneOut.isNoModify = isNoModify;
            cloneOut.idProject = idProject;
            // DataFrom goes through its property setter, unlike businessType on the next line, so
            // ToChanged runs for it while RecordChange is false.
            cloneOut.DataFrom = DataFrom;
            cloneOut.businessType = businessType;
            cloneOut.idPerson = idPerson;
            cloneOut.idProcessTeam = idProcessTeam;
            cloneOut.idDepartment = idDepartment;
            cloneOut.idEquipment = idEquipment;
            cloneOut.idsourceVoucherType = idsourceVoucherType;
            cloneOut.sourceVoucherId = sourceVoucherId;
            cloneOut.sourceVoucherDetailId = sourceVoucherDetailId;
            cloneOut.sourceVoucherTs = sourceVoucherTs;
            cloneOut.sourceVoucherDetailTs = sourceVoucherDetailTs;
            // selectSeqNum is copied even when null, which replaces the 0 that the field
            // initializer put into the copy.
            cloneOut.selectSeqNum = selectSeqNum;
            cloneOut.manufactureOrderId = manufactureOrderId;
            cloneOut.manufactureOrderCode = manufactureOrderCode;
            cloneOut.manufactureReportDetailId = manufactureReportDetailId;
            cloneOut.manufactureReportTeamDetailId = manufactureReportTeamDetailId;
            cloneOut.manufactureReportId = manufactureReportId;
            cloneOut.manufactureReportCode = manufactureReportCode;
            cloneOut.idInventory = idInventory;
            cloneOut.idRouting = idRouting;
            cloneOut.idProcess = idProcess;
            cloneOut.processNumberBase = processNumberBase;
            cloneOut.idUnit = idUnit;
            cloneOut.qualifiedQuantity = qualifiedQuantity;
            cloneOut.unQualifiedQuantity = unQualifiedQuantity;
            cloneOut.pieceQuantity = pieceQuantity;
            cloneOut.wagesSettleVoucherId = wagesSettleVoucherId;
            cloneOut.wagesSettleVoucherCode = wagesSettleVoucherCode;
            // manufactureReportDate is a value type, so the copy gets its own DateTime;
            // isUseProcessSubUnit and the nullable decimals are copied as values in the same way.
            cloneOut.manufactureReportDate = manufactureReportDate;
            cloneOut.saleOrderCode = saleOrderCode;
            cloneOut.saleOrderID = saleOrderID;
            cloneOut.specialWageType = specialWageType;
            cloneOut.labourPrice = labourPrice;
            cloneOut.amount = amount;
            cloneOut.memo = memo;
            cloneOut.isUseProcessSubUnit = isUseProcessSubUnit;
            cloneOut.workHour = workHour;
            cloneOut.timeSheetUnit = timeSheetUnit;
            // TypeOfLabourPriceSource and PriceSchemeIdentificationCode are also set through their
            // setters, which call ToChanged while RecordChange is still false.
            cloneOut.TypeOfLabourPriceSource = typeOfLabourPriceSource;
            cloneOut.PriceSchemeIdentificationCode = priceschemeidentificationCode;

            // Each referenced archive DTO is cloned only when it is non-null; a null stays null
            // because the new object's fields start as null. The header is cloned through the
            // PieceWageSettleVoucher setter, and the other references are written to their fields
            // directly.
            if (this.PieceWageSettleVoucher != null)
                cloneOut.PieceWageSettleVoucher = (PieceWageSettleVoucherDTO)this.PieceWageSettleVoucher.Clone();
            if (this.project != null)
                cloneOut.project = (ProjectDTO)this.project.Clone();
            if (this.person != null)
                cloneOut.person = (PersonDTO)this.person.Clone();
            if (this.processTeam != null)
                cloneOut.processTeam = (ProcessTeamDTO)this.processTeam.Clone();
            if (this.department != null)
                cloneOut.department = (DepartmentDTO)this.department.Clone();
            if (this.equipment != null)
                cloneOut.equipment = (EquipmentDTO)this.equipment.Clone();
            if (this.sourceVoucherType != null)
                cloneOut.sourceVoucherType = (VoucherTypeDTO)this.sourceVoucherType.Clone();
            if (this.inventory != null)
                cloneOut.inventory = (InventoryDTO)this.inventory.Clone();
            if (this.routing != null)
                cloneOut.routing = (RoutingDTO)this.routing.Clone();
            if (this.process != null)
                cloneOut.process = (ProcessDTO)this.process.Clone();
            if (this.unit != null)
                cloneOut.unit = (UnitDTO)this.unit.Clone();
            // The source's changed-property names are appended after every assignment, so they end
            // up in the copy's list regardless of what ToChanged did during copying.
            cloneOut.ChangedProperty.AddRange(this.ChangedProperty);
            cloneOut.DynamicPropertyKeys.AddRange(this.DynamicPropertyKeys);
            // Dynamic values are appended in the source's order, which matches the key order
            // appended just above; a value that implements ICloneable is cloned, and any other
            // value is shared, so a mutable value that cannot be cloned is shared by both rows.
            foreach (var v in this.DynamicPropertyValues)
            {
                if (v is System.ICloneable)
                {
                    cloneOut.DynamicPropertyValues.Add(((System.ICloneable)v).Clone());
                }
                else
                {
                    cloneOut.DynamicPropertyValues.Add(v);
                }
            }
            // RecordChange is restored only after every field and list is filled, so the copy
            // takes on the source's setting; a copy of a row that was not recording changes also
            // does not record them.
            cloneOut.RecordChange = this.RecordChange;
            return cloneOut;
        }

    }
}
