namespace Ufida.T.EAP.Rest
{
    public class RestContextBaseInfo
    {
        /// <summary>
        /// 无需授权
        /// </summary>
        public bool IsFree { set; get; }

        /// <summary>
        /// 是否调试
        /// </summary>
        public bool IsDebug { get; set; }

        /// <summary>
        /// 序列化格式，可为json或xml
        /// </summary>
        public string Format { get; set; }

        /// <summary>
        /// 是否本地session调用,如果是则不需要授权
        /// </summary>
        public bool IsLocalSessionCall { get; set; }

        /// <summary>
        /// 是否跨域调用
        /// </summary>
        public bool IsCrossDomainCall { get; set; }

        /// <summary>
        /// 调用IP地址
        /// </summary>
        public string FromIP { get; set; }
    }
}
