namespace Ufida.T.Tool.Upgrade.HKJAPI.Models
{
    /// <summary>
    /// 辅助属性s
    /// </summary>
    public class CustomAsistantReusltObj<T>
    {
        /// <summary>
        /// 结果信息列表
        /// </summary>
        public T resultObj { get; set; }

        /// <summary>
        /// 个数
        /// </summary>
        public int total { get; set; }
    }
}
