namespace Ufida.T.EAP.Excel
{
    /// <summary>
    /// Excel垂直对齐
    /// </summary>
    public enum HorizontalType
    {
        /// <summary>
        /// 顶对齐
        /// </summary>
        Top,
        /// <summary>
        /// 中对齐
        /// </summary>
        Center,
        /// <summary>
        /// 底对齐
        /// </summary>
        Bottom,
        /// <summary>
        /// 填充对齐
        /// </summary>
        Fill
    }
}
