/*
 * Holds one labour price setting: the shared price fields inherited from PriceSettingDTO plus the
 * dimensions this setting applies to, such as process, routing, product class, product, team,
 * workshop, equipment, project, employee and piece sub-unit. Each dimension is kept twice, as a
 * DTO reference and as a separate id object, and setting one never updates the other. Every
 * property setter passes the field name, the old value and the new value to the inherited
 * ToChanged before it stores the new value. Clone builds a separate copy from the inherited
 * fields, the ids and enum items, the changed-property list and the dynamic properties.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.PBC.DTO;
using Ufida.T.AA.DTO;


namespace Ufida.T.PW.DTO
{
    /// <summary>
    ///  工价设置，声明变量
    /// </summary>
    [Serializable]
    public class LabourPriceSettingDTO : PriceSettingDTO
    {
        /// <summary>
        /// 工序
        /// </summary>
        private ProcessDTO process;

        /// <summary>
        /// 工序id
        /// </summary>
        private object idProcess;

        /// <summary>
        /// 工资类型
        /// </summary>
        private EnumItem salaryType;

        /// <summary>
        /// 性别
        /// </summary>
        private EnumItem sex;

        /// <summary>
        /// 员工类别
        /// </summary>
        private EnumItem employeeCategory;

        /// <summary>
        /// 工艺路线
        /// </summary>
        private RoutingDTO routing;

        /// <summary>
        /// 工艺路线id
        /// </summary>
        private object idRouting;

        /// <summary>
        /// 产品族
        /// </summary>
        private InventoryClassDTO inventoryClass;

        /// <summary>
        /// 产品族id
        /// </summary>
        private object idInventoryClass;

        /// <summary>
        /// 产品
        /// </summary>
        private InventoryDTO inventory;

        /// <summary>
        /// 产品id
        /// </summary>
        private object idInventory;

        /// <summary>
        /// 班组
        /// </summary>
        private ProcessTeamDTO processTeam;

        /// <summary>
        /// 班组id
        /// </summary>
        private object idProcessTeam;

        /// <summary>
        /// 车间
        /// </summary>
        private DepartmentDTO department;

        /// <summary>
        /// 车间id
        /// </summary>
        private object idDepartment;

        /// <summary>
        /// 设备
        /// </summary>
        private EquipmentDTO equipment;

        /// <summary>
        /// 设备id
        /// </summary>
        private object idEquipment;

        /// <summary>
        /// 项目
        /// </summary>
        private ProjectDTO project;

        /// <summary>
        /// 项目id
        /// </summary>
        private object idProject;

        /// <summary>
        /// 员工
        /// </summary>
        private PersonDTO person;

        /// <summary>
        /// 员工id
        /// </summary>
        private object idPerson;

        /// <summary>
        /// 是否使用计件子单位
        /// </summary>
        private bool isUseProcessSubUnit;

        /// <summary>
        /// 计件子单位
        /// </summary>
        private UnitDTO unit;

        /// <summary>
        /// 计件子单位id
        /// </summary>
        private object idUnit;

        /// <summary>
        /// 工序
        /// </summary>
        public ProcessDTO Process
        {
            get { return process; }
            // ToChanged is called before the assignment because it needs the old value, which is
            // gone once the field is overwritten. The name passed is the lower-camel field name
            // written as a literal, so renaming the field or property leaves this key unchanged.
            // Every setter in this class follows the same pattern.
            set { base.ToChanged("process", this.process, value); this.process = value; }
        }

        /// <summary>
        /// 工序id
        /// </summary>
        public object IdProcess
        {
            get { return idProcess; }
            // IdProcess and Process are independent slots. Assigning a ProcessDTO here does not
            // fill IdProcess, and assigning an id does not load or clear Process. The same holds
            // for every DTO and id pair below.
            set { base.ToChanged("idProcess", this.idProcess, value); this.idProcess = value; }
        }

        /// <summary>
        /// 工资类型
        /// </summary>
        public EnumItem SalaryType
        {
            get { return salaryType; }
            // SalaryType, Sex and EmployeeCategory hold EnumItem objects, not ids. Clone copies
            // these references, so the original and the copy point at the same EnumItem instances.
            set { base.ToChanged("salaryType", this.salaryType, value); this.salaryType = value; }
        }

        /// <summary>
        /// 性别
        /// </summary>
        public EnumItem Sex
        {
            get { return sex; }
            set { base.ToChanged("sex", this.sex, value); this.sex = value; }
        }

        /// <summary>
        /// 员工类别
        /// </summary>
        public EnumItem EmployeeCategory
        {
            get { return employeeCategory; }
            set { base.ToChanged("employeeCategory", this.employeeCategory, value); this.employeeCategory = value; }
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
        /// 工艺路线id
        /// </summary>
        public object IdRouting
        {
            get { return idRouting; }
            set { base.ToChanged("idRouting", this.idRouting, value); this.idRouting = value; }
        }

        /// <summary>
        ///产品族
        /// </summary>
        public InventoryClassDTO InventoryClass
        {
            get { return inventoryClass; }
            set { base.ToChanged("inventoryClass", this.inventoryClass, value); this.inventoryClass = value; }
        }

        /// <summary>
        /// 产品族id
        /// </summary>
        public object IdInventoryClass
        {
            get { return idInventoryClass; }
            set { base.ToChanged("idInventoryClass", this.idInventoryClass, value); this.idInventoryClass = value; }
        }

        /// <summary>
        ///产品
        /// </summary>
        public InventoryDTO Inventory
        {
            get { return inventory; }
            set { base.ToChanged("inventory", this.inventory, value); this.inventory = value; }
        }

        /// <summary>
        /// 产品id
        /// </summary>
        public object IdInventory
        {
            get { return idInventory; }
            set { base.ToChanged("idInventory", this.idInventory, value); this.idInventory = value; }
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
        /// 班组id
        /// </summary>      
        public object IdProcessTeam
        {
            get { return idProcessTeam; }
            set { base.ToChanged("idProcessTeam", this.idProcessTeam, value); this.idProcessTeam = value; }
        }

        /// <summary>
        /// 车间
        /// </summary>
        public DepartmentDTO Department
        {
            get { return department; }
            set { base.ToChanged("department", this.department, value); this.department = value; }
        }

        /// <summary>
        /// 车间id
        /// </summary>
        public object IdDepartment
        {
            get { return idDepartment; }
            set { base.ToChanged("idDepartment", this.idDepartment, value); this.idDepartment = value; }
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
        /// 设备id
        /// </summary>
        public object IdEquipment
        {
            get { return idEquipment; }
            set { base.ToChanged("idEquipment", this.idEquipment, value); this.idEquipment = value; }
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
        /// 项目id
        /// </summary>
        public object IdProject
        {
            get { return idProject; }
            set { base.ToChanged("idProject", this.idProject, value); this.idProject = value; }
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
        /// 员工id
        /// </summary>
        public object IdPerson
        {
            get { return idPerson; }
            set { base.ToChanged("idPerson", this.idPerson, value); this.idPerson = value; }
        }

        /// <summary>
        /// 是否使用计件子单位
        /// </summary>
        public bool IsUseProcessSubUnit
        {
            get { return isUseProcessSubUnit; }
            // The flag is stored on its own. Turning it off does not clear Unit or IdUnit, and
            // setting a unit does not turn it on.
            set { base.ToChanged("isUseProcessSubUnit", this.isUseProcessSubUnit, value); this.isUseProcessSubUnit = value; }
        }

        /// <summary>
        /// 计件子单位
        /// </summary>
        public UnitDTO Unit
        {
            get { return unit; }
            set { base.ToChanged("unit", this.unit, value); this.unit = value; }
        }

        /// <summary>
        /// 计件子单位id
        /// </summary>
        public object IdUnit
        {
            get { return idUnit; }
            set { base.ToChanged("idUnit", this.idUnit, value); this.idUnit = value; }
        }

        #region  克隆

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // A fresh instance starts with all of this class's private fields at their defaults.
            // Only the fields assigned below get values from the source.
            LabourPriceSettingDTO dto = new LabourPriceSettingDTO();

            // 锁定修改状态
            dto.RecordChange = false;
            // These inherited values are copied through their public property setters while change
            // recording is switched off. The dimension values further down are written straight to
            // this class's private fields, so they skip this class's ToChanged calls entirely.
            dto.ID = this.ID;
            dto.Name = this.Name;
            dto.Code = this.Code;
            dto.Ts = this.Ts;
            dto.Updated = this.Updated;
            dto.UpdatedBy = this.UpdatedBy;
            dto.CreatedTime = this.CreatedTime;
            dto.IdentifyCode = this.IdentifyCode;
            dto.BeginDate = this.BeginDate;
            dto.EndDate = this.EndDate;
            dto.LabourPrice = this.LabourPrice;
            dto.Memo = this.Memo;
            dto.Disabled = this.Disabled;
            dto.Maker = this.Maker;
            dto.MakerId = this.MakerId;
            dto.MadeDate = this.MadeDate;
            dto.VoucherState = this.VoucherState;
            dto.AuditedDate = this.AuditedDate;
            dto.Auditor = this.Auditor;
            dto.AuditorId = this.AuditorId;
            dto.LatestModifiedDate = this.LatestModifiedDate;
            // IdBOM, IsGetLabourPrice and TypeOfLabourPriceSource are inherited members and are
            // copied the same way as the header fields above.
            dto.IdBOM = this.IdBOM;
            dto.IsGetLabourPrice = this.IsGetLabourPrice;
            dto.TypeOfLabourPriceSource = this.TypeOfLabourPriceSource;
            //是否启用
            dto.Stop = this.Stop;
            // After ErrInfo the copy gets only the id fields, the three EnumItem values, the
            // sub-unit flag and idUnit. The Process, Routing, InventoryClass, Inventory,
            // ProcessTeam, Department, Equipment, Project, Person and Unit references are not
            // assigned, so in the copy they stay at the null they got from the constructor.
            dto.ErrInfo = this.ErrInfo;
            //工序
            dto.idProcess = this.idProcess;
            //工资类型
            dto.salaryType = this.salaryType;
            //性别
            dto.sex = this.sex;
            //员工类别
            dto.employeeCategory = this.employeeCategory;
            //工艺路线id
            dto.idRouting = this.idRouting;
            //产品族id
            dto.idInventoryClass = this.idInventoryClass;
            //产品id
            dto.idInventory = this.idInventory;
            //班组id
            dto.idProcessTeam = this.idProcessTeam;
            //车间id
            dto.idDepartment = this.idDepartment;
            //设备id
            dto.idEquipment = this.idEquipment;
            //项目id
            dto.idProject = this.idProject;
            //员工id
            dto.idPerson = this.idPerson;
            //是否使用计件子单位
            dto.isUseProcessSubUnit = this.isUseProcessSubUnit;
            //计件子单位
            dto.idUnit = this.idUnit;




            // 已经改变的属性
            dto.ChangedProperty.AddRange(this.ChangedProperty);

            // 动态属性
            dto.DynamicPropertyKeys.AddRange(this.DynamicPropertyKeys);

            // The dynamic keys were appended to the copy's list in one AddRange. The values are
            // appended one by one in the source's order, so each value sits at the same position
            // as its key.
            foreach (object value in this.DynamicPropertyValues)
            {
                // Each value is checked on its own. A list can mix cloneable and plain values, and
                // each one is handled by its own branch.
                if (value is ICloneable)
                {
                    // An ICloneable value is replaced by its own Clone() result. Changing that
                    // value on the copy then leaves the original's value untouched, to whatever
                    // depth that type's Clone reaches.
                    dto.DynamicPropertyValues.Add(((ICloneable)value).Clone());
                }
                else
                {
                    // A value that does not implement ICloneable is added as the same reference.
                    // If it is a mutable object, a change made through the copy is also visible
                    // through the original.
                    dto.DynamicPropertyValues.Add(value);
                }
            }

            // 修复修改状态
            dto.RecordChange = this.RecordChange;

            // Clone returns object, so callers cast the result back to LabourPriceSettingDTO.
            // RecordChange has already been set back to the source's value, so later setter calls
            // on the copy run under the same setting as the original.
            return dto;
        }
        #endregion
    }
}
