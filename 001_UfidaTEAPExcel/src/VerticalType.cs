namespace Ufida.T.EAP.Excel
{
    /// <summary>
    /// Excel水平对齐
    /// </summary>
    public enum VerticalType
    {
        /// <summary>
        /// 左对齐
        /// </summary>
        Left,
        /// <summary>
        /// 中对齐
        /// </summary>
        Center,
        /// <summary>
        /// 右对齐
        /// </summary>
        Right
    }
}
