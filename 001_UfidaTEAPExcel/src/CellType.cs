using System;

namespace Ufida.T.EAP.Excel
{
    /// <summary>
    /// Excel的单元格数据类型
    /// </summary>
    public enum CellType
    {
        /// <summary>
        /// 字符型
        /// </summary>
        String,
        /// <summary>
        /// 数字型
        /// </summary>
        Number
    }
}
