namespace Ufida.T.EAP.Rest
{
    /// <summary>
    /// 将REST的返回结果进行解析输出的接口
    /// </summary>
    public interface IRestRender
    {
        /// <summary>
        /// 开始一个结果集
        /// </summary>
        void Begin();
        /// <summary>
        /// 得到或设置内容的ContentType
        /// </summary>
        string ContentType { get; set; }
        /// <summary>
        /// 结束一个结果集，并显示结果信息
        /// </summary>
        void End();
        /// <summary>
        /// 是否是复合结果（复合对象，多个对象）
        /// </summary>
        bool IsMultil { get; set; }
        /// <summary>
        /// 得到或设则状态码
        /// </summary>
        int StatusCode { get; set; }

        /// <summary>
        /// 写出一个结果对象
        /// </summary>
        /// <param name="content">结果对象</param>
        void Write(object content);

        /// <summary>
        /// 写出一个结果对象
        /// </summary>
        /// <param name="key">对象名称</param>
        /// <param name="content">结果对象</param>
        void Write(string key, object content);
    }
}
