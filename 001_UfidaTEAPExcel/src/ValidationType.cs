using System.Collections.Generic;

namespace Ufida.T.EAP.Excel
{
    /// <summary>
    /// Excel的验证数据类型
    /// </summary>
    public enum ValidationType
    {
        /// <summary>
        /// 指定字符长度
        /// </summary>
        TextLength,
        /// <summary>
        /// 指定序列
        /// </summary>
        List,
        /// <summary>
        /// 日期数字
        /// </summary>
        Whole,
        /// <summary>
        /// 日期
        /// </summary>
        Date
    }
}
