using System.Collections.Generic;

namespace Ufida.T.WA.DTO
{
    /// <summary>
    /// 薪资明细的单条汇总记录
    /// </summary>
    public class SumSalaryItem
    {
        /// <summary>
        /// Code is a plain string with no format check here, so any value the caller supplies is
        /// kept as is, including null or empty.
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// The index and the show title travel together as one summary item on the mobile side;
        /// this object does not keep them consistent, so the caller must set both.
        /// </summary>
        public int MobileTotalItemIndex { get; set; }
        /// <summary>
        /// 移动端薪资汇总项
        /// </summary>
        public string MobileTotalItemShowTitle { get; set; }

        /// <summary>
        /// Id and Code are separate strings, and nothing here ties one to the other or rejects
        /// duplicates across items.
        /// </summary>
        public string Id { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// 工资条所需实体
    /// </summary>
    public class WagesEntity
    {
        /// <summary>
        /// 可开始的年限
        /// </summary>
        public string CanStartYaer { get; set; }
        /// <summary>
        /// 可结束的年限
        /// </summary>
        public string CanEndYaer { get; set; }

        /// <summary>
        /// 可开始的年限
        /// </summary>
        public string PWCanStartYaer { get; set; }
        /// <summary>
        /// 可结束的年限
        /// </summary>
        public string PWCanEndYaer { get; set; }

        /// <summary>
        /// 可开始的年限
        /// </summary>
        public string WLCanStartYaer { get; set; }
        /// <summary>
        /// 可结束的年限
        /// </summary>
        public string WLCanEndYaer { get; set; }

        /// <summary>
        /// 用户姓名
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 用户手机号
        /// </summary>
        public string UserMobile { get; set; }

        /// <summary>
        /// 工资条明细
        /// </summary>
        public List<WagesDetailEntity> Detail { get; set; }
    }

    /// <summary>
    /// 工资条明细
    /// </summary>
    public class WagesDetailEntity
    {
        /// <summary>
        /// 日期
        /// </summary>
        public string WagePeriod { get; set; }

        /// <summary>
        /// WageID
        /// </summary>
        public string WageID { get; set; }

        /// <summary>
        /// 明细名
        /// </summary>
        public string WageClassName { get; set; }

        /// <summary>
        /// 明细编码
        /// </summary>
        public string WageClassCode { get; set; }

        /// <summary>
        /// Nullable, so a detail row has three states: true, false, or not set; readers must not
        /// treat null as false without deciding to.
        /// </summary>
        public bool? IsTotal { get; set; }

        /// <summary>
        /// 明细项
        /// </summary>
        public List<Wage> WageDetails { get; set; }
    }

    /// <summary>
    /// 工资条 无明细时会没有
    /// </summary>
    public class Wage
    {
        /// <summary>
        /// 项目编码
        /// </summary>
        public string WageCode { get; set; }

        /// <summary>
        /// 项目名
        /// </summary>
        public string WageName { get; set; }

        /// <summary>
        /// 项目值
        /// </summary>
        public string WageValue { get; set; }

        /// <summary>
        /// 字段类型 T_Num文本 T_Real数值 T_Boolean布尔 T_DateTime日期
        /// </summary>
        public FieldTypeEnum FieldType { get; set; }

        /// <summary>
        /// Defaults to false, so a Wage built without setting this flag counts as not shown on
        /// mobile.
        /// </summary>
        public bool IsMobileShow { get; set; }
    }

}
