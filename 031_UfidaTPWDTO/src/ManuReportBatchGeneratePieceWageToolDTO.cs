/*
 * Carries the inputs for batch-generating piece-wage records from a manufacture report, extending
 * BatchGenerateVoucherToolDTO. It gathers header data (department, business type, project, order
 * codes and date, heads), the source report header and detail, the routing and process, who did
 * the work (workshop, person, work center, equipment, team), and the output quantities in the main
 * unit and in the piece sub-unit. It also holds the labour price, the wage amount, time figures
 * and the source timestamps. As in the price-setting DTO, each reference is kept as a DTO plus a
 * separate id object, and each setter passes the field name, the old value and the new value to
 * ToChanged before storing. Clone starts from the base class's clone, copies ids, strings, enum
 * items and numbers by assignment, and gives the copy its own Clone of every non-null DTO
 * reference.
 */
using System;
using System.Xml.Serialization;

using Ufida.T.EAP.Domains;
using Ufida.T.AA.DTO;
using Ufida.T.SM.DTO;
using Ufida.T.SCM.DTO;
using Ufida.T.MP.DTO;

namespace Ufida.T.PW.DTO
{
    /// <summary>
    /// 工票生成参数传递dto
    /// </summary>
    [Serializable]
    public class ManuReportBatchGeneratePieceWageToolDTO : BatchGenerateVoucherToolDTO
    {
        /// <summary>
        /// 部门
        /// </summary>
        private object iddepartment;
        /// <summary>
        /// 部门
        /// </summary>
        private DepartmentDTO department;

        /// <summary>
        /// 业务类型
        /// </summary>
        private BusiTypeDTO businessType;

        /// <summary>
        /// 业务类型
        /// </summary>
        private object idBusinessType;

        /// <summary>
        /// 项目
        /// </summary>
        private ProjectDTO project;

        /// <summary>
        /// 项目
        /// </summary>
        private object idProject;

        /// <summary>
        /// 订单号
        /// </summary>
        private string headManufactureOrderCode;

        /// <summary>
        /// 工单号
        /// </summary>
        private string manufactureOrderCode;

        /// <summary>
        /// 工单日期
        /// </summary>
        private DateTime manufactureOrderDate;

        /// <summary>
        /// 车间主任
        /// </summary>
        private DepartmentDTO workShopHead;

        /// <summary>
        /// 车间主任
        /// </summary>
        private object idWorkShopHead;

        /// <summary>
        /// 部门负责人
        /// </summary>
        private PersonDTO personHead;

        /// <summary>
        /// 部门负责人
        /// </summary>
        private object idPersonHead;

        /// <summary>
        /// 报工单头
        /// </summary>
        private ManufactureReportDTO manufactureReport;

        /// <summary>
        /// 报工单头
        /// </summary>
        private object idManufactureReport;

        /// <summary>
        /// 报工单明细
        /// </summary>
        private ManufactureReportDetailDTO manufactureReportDetails;

        /// <summary>
        /// 报工单明细
        /// </summary>
        private object idManufactureReportDetails;

        /// <summary>
        /// 单位
        /// </summary>
        private UnitDTO unit;

        /// <summary>
        /// 单位2
        /// </summary>
        private UnitDTO unit2;

        /// <summary>
        /// 单位
        /// </summary>
        private object idUnit;

        /// <summary>
        /// 单位2
        /// </summary>
        private object idUnit2;

        /// <summary>
        /// 工艺路线
        /// </summary>
        private RoutingDTO routing;

        /// <summary>
        /// 工艺路线
        /// </summary>
        private object idRouting;

        /// <summary>
        /// 工序
        /// </summary>
        private ProcessDTO process;

        /// <summary>
        /// 工序
        /// </summary>
        private object idProcess;

        /// <summary>
        /// 结算方式
        /// </summary>
        private EnumItem salaryType;

        /// <summary>
        /// 计件依据
        /// </summary>
        private EnumItem pieceworkBasis;

        /// <summary>
        /// 车间
        /// </summary>
        private DepartmentDTO workShop;

        /// <summary>
        /// 车间
        /// </summary>
        private object idWorkShop;

        /// <summary>
        /// 员工
        /// </summary>
        private PersonDTO person;

        /// <summary>
        /// 员工
        /// </summary>
        private object idPerson;

        /// <summary>
        /// 工作中心
        /// </summary>
        private WorkCenterDTO workCenter;

        /// <summary>
        /// 工作中心
        /// </summary>
        private object idWorkCenter;

        /// <summary>
        ///设备
        /// </summary>
        private EquipmentDTO equipment;

        /// <summary>
        /// 设备
        /// </summary>
        private object idEquipment;

        /// <summary>
        /// 班组
        /// </summary>
        private ProcessTeamDTO processTeam;

        /// <summary>
        /// 班组
        /// </summary>
        private object idProcessTeam;

        /// <summary>
        /// 包工班组long文本
        /// </summary>
        private string teamPerson;

        /// <summary>
        /// 产出数量
        /// </summary>
        private Decimal? quantity;

        /// <summary>
        /// 不合格数量
        /// </summary>
        private Decimal? unQualifiedQuantity;

        /// <summary>
        /// 合格率
        /// </summary>
        private Decimal? qualifiedRate;

        /// <summary>
        /// 是否使用计件子单位
        /// </summary>
        protected bool isUseProcessSubUnit = false;

        /// <summary>
        /// 子单位id
        /// </summary>
        protected object idProcessSubUnit;

        /// <summary>
        /// 子单位
        /// </summary>
        protected UnitDTO processSubUnit;

        /// <summary>
        /// 换算率
        /// </summary>
        protected Decimal? processSubUnitExchangeRate;

        /// <summary>
        /// 子单位数量
        /// </summary>
        protected Decimal? processSubUnitQuantity;

        /// <summary>
        /// 子单位不合格数量
        /// </summary>
        protected Decimal? processSubUnitUnQualifiedQuantity;

        /// <summary>
        /// 子单位工价
        /// </summary>
        protected Decimal? processSubUnitLabourPrice;

        /// <summary>
        /// 工价
        /// </summary>
        protected Decimal? labourPrice;

        /// <summary>
        /// 计件工资
        /// </summary>
        private Decimal? amount;

        /// <summary>
        /// 标准工时
        /// </summary>
        private Decimal? standardLabourTime;

        /// <summary>
        /// 耗用工时
        /// </summary>
        private Decimal? labourTime;

        /// <summary>
        /// 工时单位
        /// </summary>
        private EnumItem timeSheetUnit;

        /// <summary>
        /// 备注
        /// </summary>
        private string memo;

        /// <summary>
        /// 生成顺序订单暂存：销售订单
        /// </summary>
        private string saleOrderCode;

        /// <summary>
        /// 来源单据的ts加入到bill条码ts前面
        /// </summary>
        private string sourceVoucherTs;

        /// <summary>
        /// 来源单据的ts加入到billdetail条码ts前面
        /// </summary>		
        private string sourceVoucherDetailTs;
        /// <summary>
        /// 部门
        /// </summary>
        public object Iddepartment
        {
            get { return this.iddepartment; }
            // The key given to ToChanged is the field name "iddepartment" in lower case, not the
            // property name Iddepartment. Every setter in this class passes its field name the
            // same way.
            set { base.ToChanged("iddepartment", this.iddepartment, value); this.iddepartment = value; }
        }

        /// <summary>
        /// 部门编码
        /// </summary>
        public DepartmentDTO Department
        {
            get { return department; }
            // Department and Iddepartment are set independently. Assigning one never fills or
            // clears the other, and the same holds for every DTO and id pair in this class.
            set { base.ToChanged("department", this.department, value); this.department = value; }
        }

        /// <summary>
        /// 业务类型
        /// </summary>
        public BusiTypeDTO BusinessType
        {
            get { return businessType; }
            set { base.ToChanged("businessType", this.businessType, value); this.businessType = value; }
        }
        /// <summary>
        /// 业务类型
        /// </summary>

        public object IdBusinessType
        {
            get { return idBusinessType; }
            set { base.ToChanged("idBusinessType", this.idBusinessType, value); this.idBusinessType = value; }
        }

        /// <summary>
        /// 项目
        /// </summary>
        public ProjectDTO Project
        {
            get { return project; }
            set { base.ToChanged("project", this.project, value); this.project = value; }
        }
        /// <summary>
        /// 项目
        /// </summary>

        public object IdProject
        {
            get { return idProject; }
            set { base.ToChanged("idProject", this.idProject, value); this.idProject = value; }
        }

        /// <summary>
        /// 订单号
        /// </summary>
        public string HeadManufactureOrderCode
        {
            get { return headManufactureOrderCode; }
            set { base.ToChanged("headManufactureOrderCode", this.headManufactureOrderCode, value); this.headManufactureOrderCode = value; }
        }

        /// <summary>
        /// 工单号
        /// </summary>
        public string ManufactureOrderCode
        {
            get { return manufactureOrderCode; }
            set { base.ToChanged("manufactureOrderCode", this.manufactureOrderCode, value); this.manufactureOrderCode = value; }
        }

        /// <summary>
        /// 工单日期
        /// </summary>
        public DateTime ManufactureOrderDate
        {
            get { return manufactureOrderDate; }
            // ManufactureOrderDate is a non-nullable DateTime. An unset value therefore reads as
            // DateTime.MinValue, not null, and that value is what Clone copies.
            set { base.ToChanged("manufactureOrderDate", this.manufactureOrderDate, value); this.manufactureOrderDate = value; }
        }

        /// <summary>
        /// 车间负责人
        /// </summary>
        public DepartmentDTO WorkShopHead
        {
            get { return workShopHead; }
            // WorkShopHead is typed as DepartmentDTO, and IdWorkShopHead is a separate object id.
            // They are stored exactly as given.
            set { base.ToChanged("workShopHead", this.workShopHead, value); this.workShopHead = value; }
        }
        /// <summary>
        /// 车间主任
        /// </summary>

        public object IdWorkShopHead
        {
            get { return idWorkShopHead; }
            set { base.ToChanged("idWorkShopHead", this.idWorkShopHead, value); this.idWorkShopHead = value; }
        }

        /// <summary>
        /// 部门负责人
        /// </summary>
        public PersonDTO PersonHead
        {
            get { return personHead; }
            set { base.ToChanged("personHead", this.personHead, value); this.personHead = value; }
        }
        /// <summary>
        /// 部门负责人
        /// </summary>

        public object IdPersonHead
        {
            get { return idPersonHead; }
            set { base.ToChanged("idPersonHead", this.idPersonHead, value); this.idPersonHead = value; }
        }

        /// <summary>
        /// 报工单头
        /// </summary>
        public ManufactureReportDTO ManufactureReport
        {
            get { return manufactureReport; }
            set { base.ToChanged("manufactureReport", this.manufactureReport, value); this.manufactureReport = value; }
        }
        /// <summary>
        /// 报工单头
        /// </summary>

        public object IdManufactureReport
        {
            get { return idManufactureReport; }
            set { base.ToChanged("idManufactureReport", this.idManufactureReport, value); this.idManufactureReport = value; }
        }

        /// <summary>
        /// 报工单明细
        /// </summary>
        public ManufactureReportDetailDTO ManufactureReportDetails
        {
            get { return manufactureReportDetails; }
            set { base.ToChanged("manufactureReportDetails", this.manufactureReportDetails, value); this.manufactureReportDetails = value; }
        }
        /// <summary>
        /// 报工单明细
        /// </summary>

        public object IdManufactureReportDetails
        {
            get { return idManufactureReportDetails; }
            set { base.ToChanged("idManufactureReportDetails", this.idManufactureReportDetails, value); this.idManufactureReportDetails = value; }
        }

        /// <summary>
        /// 单位
        /// </summary>
        public UnitDTO Unit
        {
            get { return unit; }
            set { base.ToChanged("unit", this.unit, value); this.unit = value; }
        }

        /// <summary>
        /// 单位2
        /// </summary>
        public UnitDTO Unit2
        {
            get { return unit2; }
            set { base.ToChanged("unit2", this.unit2, value); this.unit2 = value; }
        }
        /// <summary>
        /// 单位
        /// </summary>

        public object IdUnit
        {
            get { return idUnit; }
            set { base.ToChanged("idUnit", this.idUnit, value); this.idUnit = value; }
        }
        /// <summary>
        /// 单位2
        /// </summary>

        public object IdUnit2
        {
            get { return idUnit2; }
            set { base.ToChanged("idUnit2", this.idUnit2, value); this.idUnit2 = value; }
        }

        /// <summary>
        /// 工艺路线
        /// </summary>
        public RoutingDTO Routing
        {
            get { return routing; }
            set { base.ToChanged("routing", this.routing, value); this.routing = value; }
        }
        /// <summary>
        /// 工艺路线
        /// </summary>

        public object IdRouting
        {
            get { return idRouting; }
            set { base.ToChanged("idRouting", this.idRouting, value); this.idRouting = value; }
        }

        /// <summary>
        /// 工序
        /// </summary>
        public ProcessDTO Process
        {
            get { return process; }
            set { base.ToChanged("process", this.process, value); this.process = value; }
        }
        /// <summary>
        /// 工序
        /// </summary>

        public object IdProcess
        {
            get { return idProcess; }
            set { base.ToChanged("idProcess", this.idProcess, value); this.idProcess = value; }
        }

        /// <summary>
        /// 结算方式
        /// </summary>
        public EnumItem SalaryType
        {
            get { return salaryType; }
            // SalaryType and PieceworkBasis hold EnumItem references. Clone shares these
            // references with the copy instead of cloning them.
            set { base.ToChanged("salaryType", this.salaryType, value); this.salaryType = value; }
        }

        /// <summary>
        /// 计件依据
        /// </summary>
        public EnumItem PieceworkBasis
        {
            get { return pieceworkBasis; }
            set { base.ToChanged("pieceworkBasis", this.pieceworkBasis, value); this.pieceworkBasis = value; }
        }

        /// <summary>
        /// 车间
        /// </summary>
        public DepartmentDTO WorkShop
        {
            get { return workShop; }
            set { base.ToChanged("workShop", this.workShop, value); this.workShop = value; }
        }
        /// <summary>
        /// 车间
        /// </summary>

        public object IdWorkShop
        {
            get { return idWorkShop; }
            set { base.ToChanged("idWorkShop", this.idWorkShop, value); this.idWorkShop = value; }
        }

        /// <summary>
        /// 员工
        /// </summary>
        public PersonDTO Person
        {
            get { return person; }
            set { base.ToChanged("person", this.person, value); this.person = value; }
        }
        /// <summary>
        /// 员工
        /// </summary>

        public object IdPerson
        {
            get { return idPerson; }
            set { base.ToChanged("idPerson", this.idPerson, value); this.idPerson = value; }
        }

        /// <summary>
        /// 工作中心
        /// </summary>
        public WorkCenterDTO WorkCenter
        {
            get { return workCenter; }
            set { base.ToChanged("workCenter", this.workCenter, value); this.workCenter = value; }
        }
        /// <summary>
        /// 工作中心
        /// </summary>

        public object IdWorkCenter
        {
            get { return idWorkCenter; }
            set { base.ToChanged("idWorkCenter", this.idWorkCenter, value); this.idWorkCenter = value; }
        }

        /// <summary>
        /// 设备
        /// </summary>
        public EquipmentDTO Equipment
        {
            get { return equipment; }
            set { base.ToChanged("equipment", this.equipment, value); this.equipment = value; }
        }
        /// <summary>
        /// 设备
        /// </summary>

        public object IdEquipment
        {
            get { return idEquipment; }
            set { base.ToChanged("idEquipment", this.idEquipment, value); this.idEquipment = value; }
        }

        /// <summary>
        /// 班组
        /// </summary>
        public ProcessTeamDTO ProcessTeam
        {
            get { return processTeam; }
            set { base.ToChanged("processTeam", this.processTeam, value); this.processTeam = value; }
        }
        /// <summary>
        /// 班组
        /// </summary>

        public object IdProcessTeam
        {
            get { return idProcessTeam; }
            set { base.ToChanged("idProcessTeam", this.idProcessTeam, value); this.idProcessTeam = value; }
        }

        /// <summary>
        /// 包工班组long文本
        /// </summary>
        public string TeamPerson
        {
            get { return teamPerson; }
            // TeamPerson is a single string and is stored as given. Nothing here splits or checks
            // its contents.
            set { base.ToChanged("teamPerson", this.teamPerson, value); this.teamPerson = value; }
        }

        /// <summary>
        /// 产出数量
        /// </summary>
        public Decimal? Quantity
        {
            get { return quantity; }
            // The quantity fields are nullable decimals, so null (never set) is a different value
            // from 0. Code that reads them must handle HasValue being false.
            set { base.ToChanged("quantity", this.quantity, value); this.quantity = value; }
        }

        /// <summary>
        /// 不合格数量
        /// </summary>
        public Decimal? UnQualifiedQuantity
        {
            get { return unQualifiedQuantity; }
            set { base.ToChanged("unQualifiedQuantity", this.unQualifiedQuantity, value); this.unQualifiedQuantity = value; }
        }

        /// <summary>
        /// 合格率
        /// </summary>
        public Decimal? QualifiedRate
        {
            get { return qualifiedRate; }
            // QualifiedRate is stored as given. Nothing in this class derives it from Quantity and
            // UnQualifiedQuantity.
            set { base.ToChanged("qualifiedRate", this.qualifiedRate, value); this.qualifiedRate = value; }
        }

        /// <summary>
        /// 是否使用计件子单位
        /// </summary>
        public bool IsUseProcessSubUnit
        {
            get { return isUseProcessSubUnit; }
            // The sub-unit fields are protected rather than private, so derived classes can read
            // and write them directly and bypass ToChanged. The flag defaults to false.
            set { base.ToChanged("isUseProcessSubUnit", this.isUseProcessSubUnit, value); this.isUseProcessSubUnit = value; }
        }

        /// <summary>
        /// 子单位id
        /// </summary>
        public object IdProcessSubUnit
        {
            get { return idProcessSubUnit; }
            set
            {
                // This setter is written on several lines but runs the same two steps in the same
                // order as the one-line setters: it reports the change, then stores the value.
                base.ToChanged("idProcessSubUnit", this.idProcessSubUnit, value);
                this.idProcessSubUnit = value;
            }
        }

        /// <summary>
        /// 子单位
        /// </summary>
        public UnitDTO ProcessSubUnit
        {
            get { return processSubUnit; }
            set { base.ToChanged("processSubUnit", this.processSubUnit, value); this.processSubUnit = value; }
        }

        /// <summary>
        /// 换算率
        /// </summary>
        public Decimal? ProcessSubUnitExchangeRate
        {
            get { return processSubUnitExchangeRate; }
            // The exchange rate is stored as given. No conversion between ProcessSubUnitQuantity
            // and Quantity happens in this class.
            set { base.ToChanged("processSubUnitExchangeRate", this.processSubUnitExchangeRate, value); this.processSubUnitExchangeRate = value; }
        }

        /// <summary>
        /// 子单位数量
        /// </summary>
        public Decimal? ProcessSubUnitQuantity
        {
            get { return processSubUnitQuantity; }
            set { base.ToChanged("processSubUnitQuantity", this.processSubUnitQuantity, value); this.processSubUnitQuantity = value; }
        }

        /// <summary>
        /// 子单位不合格
        /// </summary>
        public Decimal? ProcessSubUnitUnQualifiedQuantity
        {
            get { return processSubUnitUnQualifiedQuantity; }
            set { base.ToChanged("processSubUnitUnQualifiedQuantity", this.processSubUnitUnQualifiedQuantity, value); this.processSubUnitUnQualifiedQuantity = value; }
        }

        /// <summary>
        /// 子单位工价
        /// </summary>
        public Decimal? ProcessSubUnitLabourPrice
        {
            get { return processSubUnitLabourPrice; }
            // The sub-unit labour price and LabourPrice are separate values. Setting one does not
            // recalculate the other.
            set { base.ToChanged("processSubUnitLabourPrice", this.processSubUnitLabourPrice, value); this.processSubUnitLabourPrice = value; }
        }

        /// <summary>
        /// 工价
        /// </summary>
        public Decimal? LabourPrice
        {
            get { return labourPrice; }
            set { base.ToChanged("labourPrice", this.labourPrice, value); this.labourPrice = value; }
        }

        /// <summary>
        /// 计件工资
        /// </summary>
        public Decimal? Amount
        {
            get { return amount; }
            // Amount is stored as given. It is not computed here from LabourPrice and a quantity,
            // so callers set it themselves.
            set { base.ToChanged("amount", this.amount, value); this.amount = value; }
        }

        /// <summary>
        /// 标准工时
        /// </summary>
        public Decimal? StandardLabourTime
        {
            get { return standardLabourTime; }
            set { base.ToChanged("standardLabourTime", this.standardLabourTime, value); this.standardLabourTime = value; }
        }

        /// <summary>
        /// 耗用工时
        /// </summary>
        public Decimal? LabourTime
        {
            get { return labourTime; }
            // LabourTime and StandardLabourTime are stored separately from TimeSheetUnit. Nothing
            // here converts between time units.
            set { base.ToChanged("labourTime", this.labourTime, value); this.labourTime = value; }
        }

        /// <summary>
        /// 工时单位
        /// </summary>
        public EnumItem TimeSheetUnit
        {
            get { return timeSheetUnit; }
            set { base.ToChanged("timeSheetUnit", this.timeSheetUnit, value); this.timeSheetUnit = value; }
        }

        /// <summary>
        /// 备注
        /// </summary>
        public string Memo
        {
            get { return memo; }
            set { base.ToChanged("memo", this.memo, value); this.memo = value; }
        }

        /// <summary>
        /// 生成顺序订单暂存：销售订单
        /// </summary>
        public string SaleOrderCode
        {
            get { return saleOrderCode; }
            set { base.ToChanged("saleOrderCode", this.saleOrderCode, value); this.saleOrderCode = value; }
        }

        /// <summary>
        /// 来源单据的ts加入到bill条码ts前面
        /// </summary>
        public string SourceVoucherTs
        {
            get { return sourceVoucherTs; }
            // Both timestamp fields are plain strings, copied as given. Nothing here reads them or
            // combines them with other values.
            set { base.ToChanged("sourceVoucherTs", this.sourceVoucherTs, value); this.sourceVoucherTs = value; }
        }

        /// <summary>
        /// 来源单据的ts加入到billdetail条码ts前面
        /// </summary>
        public string SourceVoucherDetailTs
        {
            get { return sourceVoucherDetailTs; }
            set { base.ToChanged("sourceVoucherDetailTs", this.sourceVoucherDetailTs, value); this.sourceVoucherDetailTs = value; }
        }

        /// <summary>
        /// Clone
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            ManuReportBatchGeneratePieceWageToolDTO dto = new ManuReportBatchGeneratePieceWageToolDTO();

            // The copy comes from base.Clone(), which supplies the inherited state. The cast only
            // succeeds if base.Clone returns an instance of this class; otherwise it throws
            // InvalidCastException. Every field declared in this class is then assigned below.
            dto = (ManuReportBatchGeneratePieceWageToolDTO)base.Clone();

            //只复制值类型或没有含义的String类型属性，引用类型属性在后面复制
            dto.iddepartment = this.iddepartment;
            // Ids are object references and are assigned, not cloned, so the original and the copy
            // share the same id objects.
            dto.idBusinessType = this.idBusinessType;
            dto.idProject = this.idProject;
            dto.manufactureOrderCode = this.manufactureOrderCode;
            dto.headManufactureOrderCode = this.headManufactureOrderCode;
            dto.manufactureOrderDate = this.manufactureOrderDate;
            dto.idWorkShopHead = this.idWorkShopHead;
            dto.idPersonHead = this.idPersonHead;
            dto.idPerson = this.idPerson;
            dto.idManufactureReport = this.idManufactureReport;
            dto.idManufactureReportDetails = this.idManufactureReportDetails;
            dto.idRouting = this.idRouting;
            dto.idProcess = this.idProcess;
            // The EnumItem values are shared by reference, unlike the DTO references further down,
            // which are cloned.
            dto.salaryType = this.salaryType;
            dto.pieceworkBasis = this.pieceworkBasis;
            dto.idWorkShop = this.idWorkShop;
            dto.idUnit = this.idUnit;
            dto.idUnit2 = this.idUnit2;
            dto.idWorkCenter = this.idWorkCenter;
            dto.idEquipment = this.idEquipment;
            dto.idProcessTeam = this.idProcessTeam;
            // Strings are immutable, so assigning them gives the copy the same text with no risk
            // of a change on one side affecting the other.
            dto.teamPerson = this.teamPerson;
            dto.sourceVoucherTs = this.sourceVoucherTs;
            dto.sourceVoucherDetailTs = this.sourceVoucherDetailTs;

            // The null check skips the Clone call, which would throw NullReferenceException on a
            // null field. When the source field is null, the copy's field keeps whatever
            // base.Clone left there.
            if (this.department != null)
                dto.department = (DepartmentDTO)this.department.Clone();

            // Each result of a DTO Clone is cast back to its field type. The cast throws
            // InvalidCastException if that DTO's Clone returns another type.
            if (this.businessType != null)
                dto.businessType = (BusiTypeDTO)this.businessType.Clone();

            if (this.project != null)
                dto.project = (ProjectDTO)this.project.Clone();

            // WorkShopHead and WorkShop are both DepartmentDTO fields and are cloned separately.
            // If they point to the same object in the source, the copy ends up with two distinct
            // instances.
            if (this.workShopHead != null)
                dto.workShopHead = (DepartmentDTO)this.workShopHead.Clone();

            if (this.personHead != null)
                dto.personHead = (PersonDTO)this.personHead.Clone();

            // PersonHead and Person are cloned one at a time in the same way. A single PersonDTO
            // shared by both in the source becomes two separate objects in the copy.
            if (this.person != null)
                dto.person = (PersonDTO)this.person.Clone();

            if (this.manufactureReport != null)
                dto.manufactureReport = (ManufactureReportDTO)this.manufactureReport.Clone();

            // The report header and the report detail are each cloned on their own. Whether a
            // header clone also copies its details depends on ManufactureReportDTO.Clone.
            if (this.manufactureReportDetails != null)
                dto.manufactureReportDetails = (ManufactureReportDetailDTO)this.manufactureReportDetails.Clone();

            if (this.routing != null)
                dto.routing = (RoutingDTO)this.routing.Clone();

            if (this.process != null)
                dto.process = (ProcessDTO)this.process.Clone();

            if (this.workShop != null)
                dto.workShop = (DepartmentDTO)this.workShop.Clone();

            // Unit and Unit2 get independent clones, so editing one unit on the copy changes
            // neither the other unit nor the source.
            if (this.unit != null)
                dto.unit = (UnitDTO)this.unit.Clone();

            if (this.unit2 != null)
                dto.unit2 = (UnitDTO)this.unit2.Clone();

            if (this.workCenter != null)
                dto.workCenter = (WorkCenterDTO)this.workCenter.Clone();

            if (this.equipment != null)
                dto.equipment = (EquipmentDTO)this.equipment.Clone();

            if (this.processTeam != null)
                dto.processTeam = (ProcessTeamDTO)this.processTeam.Clone();

            // Nullable decimals are value types, so these assignments copy the numbers themselves,
            // including null.
            dto.quantity = this.quantity;
            dto.unQualifiedQuantity = this.unQualifiedQuantity;
            dto.qualifiedRate = this.qualifiedRate;

            dto.isUseProcessSubUnit = this.isUseProcessSubUnit;
            // The sub-unit id is assigned like the other ids, while the sub-unit DTO on the next
            // line gets its own clone.
            dto.idProcessSubUnit = this.idProcessSubUnit;
            // Like the other reference DTOs, processSubUnit is deep-cloned, so the original and
            // the copy each hold their own UnitDTO instance.
            dto.processSubUnit = this.processSubUnit != null ? (UnitDTO)this.processSubUnit.Clone() : null;
            dto.processSubUnitExchangeRate = this.processSubUnitExchangeRate;
            dto.processSubUnitQuantity = this.processSubUnitQuantity;
            dto.processSubUnitUnQualifiedQuantity = this.processSubUnitUnQualifiedQuantity;
            // The sub-unit quantities and price are copied as given. They are not rechecked
            // against ProcessSubUnitExchangeRate.
            dto.processSubUnitLabourPrice = this.processSubUnitLabourPrice;

            dto.standardLabourTime = this.standardLabourTime;
            dto.labourTime = this.labourTime;
            // TimeSheetUnit is an EnumItem and is shared by reference, like SalaryType and
            // PieceworkBasis.
            dto.timeSheetUnit = this.timeSheetUnit;
            dto.labourPrice = this.labourPrice;
            dto.amount = this.amount;

            dto.memo = this.memo;
            dto.saleOrderCode = this.saleOrderCode;

            // The copy is returned as object, so callers cast it back. Its RecordChange and
            // changed-property state are whatever base.Clone produced, because this method does
            // not touch them.
            return dto;
        }


    }
}
