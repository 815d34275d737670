using System;
using System.Collections.Generic;

namespace Ufida.T.PW.DTO
{
    /// <summary>
    /// 计件工资数据实体
    /// </summary>
    public class PwEntity
    {
        /// <summary>
        /// 可开始查询年份
        /// </summary>
        public string CanStartYaer { get; set; }
        /// <summary>
        /// 可结束查询年份
        /// </summary>
        public string CanEndYaer { get; set; }

        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 详情
        /// </summary>
        public List<PwDetailEntity> Detail { get; set; }
    }
    /// <summary>
    /// 计件工资详情
    /// </summary>
    public class PwDetailEntity
    {
        /// <summary>
        /// 是否小结
        /// </summary>
        public bool? IsTotal { get; set; }
        /// <summary>
        /// 小结的计件工资项
        /// </summary>
        public List<PwItem> TotalPwItem { get; set; }

        /// <summary>
        /// 日期
        /// </summary>
        public string PWDate { get; set; }
        /// <summary>
        /// 计件工资项列表
        /// </summary>
        public List<PWDetail> PWDetails { get; set; }
    }

    /// <summary>
    /// One row of piece-rate items; a PwDetailEntity can hold several of these rows for a single
    /// date.
    /// </summary>
    public class PWDetail
    {
        public List<PwItem> PwItems { get; set; }
    }

    /// <summary>
    /// Tells the client how to read a PwItem's ItemValue string, since every value is carried as
    /// text whatever its real type.
    /// </summary>
    public enum ValueTypeEnum
    {
        NVARCHAR,
        DATETIME,
        DECIMAL
    }

    /// <summary>
    /// 计件工资项
    /// </summary>
    public class PwItem
    {
        /// <summary>
        /// 计件工资项名称
        /// </summary>
        public string ItemName { get; set; }
        /// <summary>
        /// 计件工资项的值
        /// </summary>
        public string ItemValue { get; set; }
        /// <summary>
        /// 计件工资项值的类型：NVARCHAR,DATETIME,DECIMAL
        /// </summary>
        public ValueTypeEnum ValueType { get; set; }
    }


    /// <summary>
    /// 微信小程序请求实体
    /// </summary>
    public class MbPwWinXinRequestEntity
    {
        /// <summary>
        /// 查询日期 yyyymm
        /// 作用：在月报中，
        /// 指的具体年月，因为微信小程序设计上，没有呈现日报.
        /// 在接口参数中使用本参数时，伙伴要注意自行转换月日期，以yyyy-mm-01为依据进行查询
        /// 
        /// 备注：日报的参数是yyyy-MM-dd
        /// </summary>
        public string SearchDate { get; set; }
    }
}
