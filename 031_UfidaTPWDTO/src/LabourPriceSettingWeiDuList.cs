/*
 * Holds the dimensions of one imported labour price row as plain strings on top of
 * PriceSettingWeiDuList. It extends the base class's batch-insert log with one labelled line per
 * dimension. Every field starts as string.Empty, so an unset dimension logs its label with nothing
 * after it.
 */
using System;
using System.Collections.Generic;
using Ufida.T.PBC.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.PW.DTO
{
    /// <summary>
    /// 录工价批量导入维度view
    /// </summary>
    [Serializable]
    public class LabourPriceSettingWeiDuList : PriceSettingWeiDuList
    {
        /// <summary>
        /// 记录导入维度
        /// </summary>	
        /// <returns>记录导入维度</returns>
        public override IList<string> MakeBatchInsertLogStringList()
        {
            // The base list comes first, so the base class's entries always come before these ten
            // lines, and the lines keep this order.
            IList<string> logStringList = base.MakeBatchInsertLogStringList();
            // Adding a null or empty string to the label gives the label alone. For example, an
            // unset IdProcess logs "工序id：".
            logStringList.Add("工序id：" + this.IdProcess);
            // SalaryType holds the string value itself, and that value is logged under this label.
            logStringList.Add("工资类型id：" + this.SalaryType);
            logStringList.Add("工艺路线id：" + this.IdRouting);
            logStringList.Add("产品分类id：" + this.IdInventoryClass);
            logStringList.Add("产品id：" + this.IdInventory);
            logStringList.Add("车间id：" + this.IdDepartment);
            logStringList.Add("设备id：" + this.IdEquipment);
            logStringList.Add("项目id：" + this.IdProject);
            logStringList.Add("班组id：" + this.IdProcessTeam);
            // Sex and EmployeeCategory are fields of this class but are not added to the log.
            logStringList.Add("员工id：" + this.IdPerson);

            // The returned list is the one the base class produced, with these lines appended to
            // it.
            return logStringList;
        }


        /// <summary>
        /// 车间
        /// </summary>
        public string IdDepartment = string.Empty;

        /// <summary>
        /// 设备
        /// </summary>
        public string IdEquipment = string.Empty;

        /// <summary>
        /// 项目
        /// </summary>
        public string IdProject = string.Empty;

        /// <summary>
        /// 员工
        /// </summary>
        public string IdPerson = string.Empty;

        /// <summary>
        /// 产品族id
        /// </summary>
        public string IdInventoryClass = string.Empty;

        /// <summary>
        /// 产品id
        /// </summary>
        public string IdInventory = string.Empty;

        /// <summary>
        /// 工序
        /// </summary>
        public string IdProcess = string.Empty;

        /// <summary>
        /// 工资类型
        /// </summary>
        public string SalaryType = string.Empty;

        /// <summary>
        /// 工艺路线
        /// </summary>
        public string IdRouting = string.Empty;

        /// <summary>
        /// 班组
        /// </summary>
        public string IdProcessTeam = string.Empty;

        /// <summary>
        /// 性别
        /// </summary>
        public string Sex = string.Empty;

        /// <summary>
        /// 员工类别
        /// </summary>
        public string EmployeeCategory = string.Empty;
    }
}
