namespace Ufida.T.Tool.Upgrade.HKJAPI.Models
{
    /// <summary>
    /// Amounts, voucher numbers and periods are sent as strings. Unset ones are written as JSON
    /// null under default serializer settings.
    /// </summary>
    public class DocRequestJsonObj
    {
        /// <summary>
        /// 单位信息
        /// </summary>
        public string assistantId { get; set; }

        /// <summary>
        /// 科目辅助属性的类型：细项分录：custId | 部门分录：departmentId | 员工分录：employeeId | 项目分录：projectId | 存货分录 ：productId | 供应商分录：vendorId
        /// </summary>
        public string assistantType { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public string endPeriod { get; set; }

        /// <summary>
        /// 记录有没有备注
        /// </summary>
        public bool hasRemark { get; set; }

        /// <summary>
        /// 凭证金额最大值
        /// </summary>
        public string maxAmount { get; set; }

        /// <summary>
        /// 凭证号最大
        /// </summary>
        public string maxVoucherNo { get; set; }

        /// <summary>
        /// 凭证金额最小值
        /// </summary>
        public string minAmount { get; set; }

        /// <summary>
        /// 凭证号最小值
        /// </summary>
        public string minVoucherNo { get; set; }

        /// <summary>
        /// Ints default to 0, so pageCount and pageSize are sent as 0 unless set.
        /// </summary>
        public int pageCount { get; set; }

        /// <summary>
        /// 每页多少个
        /// </summary>
        public int pageSize { get; set; }

        /// <summary>
        /// 会计月份
        /// </summary>
        public string period { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public string startPeriod { get; set; }

        /// <summary>
        /// 科目
        /// </summary>
        public string subjectNo { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public string summary { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public string writtenPerson { get; set; }
        /// <summary>
        /// Written under the key "_isMoreSearch", leading underscore included, because no attribute
        /// renames it.
        /// </summary>
        public bool _isMoreSearch { get; set; }
    }
}
