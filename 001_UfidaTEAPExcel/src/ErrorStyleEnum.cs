namespace Ufida.T.EAP.Excel
{
    /// <summary>
    /// Excel验证的错误样式
    /// </summary>
    public enum ErrorStyleEnum
    {
        /// <summary>
        /// 停止
        /// </summary>
        Stop,
        /// <summary>
        /// 警告
        /// </summary>
        Warn,
        /// <summary>
        /// 信息，提示
        /// </summary>
        Info,
        Undefined
    }
}
