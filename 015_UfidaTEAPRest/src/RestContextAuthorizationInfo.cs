namespace Ufida.T.EAP.Rest
{
    public class RestContextAuthorizationInfo
    {
        /// <summary>
        /// 参数方式：Basic base64(账号:密码)
        /// Signature base64(req=req_UUID,type=AppKey|AppId,key=授权码,signatrue=签名)
        /// Cookie Cookie://SessionId
        /// Token Token://TokenId
        /// </summary>
        public string AuthorizationParamValue { get; set; }

        /// <summary>
        /// 主体内容,authorization 方式 base64(user:password)，cookie方式：cookie value
        /// </summary>
        public string AuthorizationContent { get; set; }

        /// <summary>
        /// token字段，与AuthorizationType为token相关
        /// </summary>
        public string AuthorizationToken { get; set; }

        /// <summary>
        /// 用户信息
        /// </summary>
        public string User { get; set; }

        /// <summary>
        /// 用户密码
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// 账套帐号
        /// </summary>
        public string Account { get; set; }

        /// <summary>
        /// 登录日期
        /// </summary>
        public string LoginDate { get; set; }

        /// <summary>
        /// 客户端类型
        /// </summary>
        public string ClientType { get; set; }

        /// <summary>
        /// 授权方式启用授权码授权获取appid
        /// </summary>
        public string AppKey { get; set; }

        /// <summary>
        /// 签名授权方式中传递的appid
        /// </summary>
        public string AppId { get; set; }
    }
}
