using Newtonsoft.Json;

namespace Ufida.T.Tool.Upgrade.HKJAPI.Models
{
    /// <summary>
    /// GetAppInfo应用信息对象
    /// </summary>
    public class HkjAppInfoObj
    {
        //系统管理员能够切换账套，非系统管理员不能切换账套
        //判断是否是系统管理员
        public bool admin { get; set; }
        //授权的一些信息
        public AuthItemInfo authItems { get; set; }
    }

    /// <summary>
    /// appId is an int, so a null or non-numeric value throws. The other members are strings and
    /// accept any scalar.
    /// </summary>
    public class AuthItemInfo
    {
        /// <summary>
        /// 云服务编码，关联查询
        /// </summary>
        public int appId { get; set; }
        /// <summary>
        /// 赢在管账主版还是个人版 V6,P1
        /// </summary>
        public string edition { get; set; }
        /// <summary>
        /// 授权账套ID
        /// </summary>
        public string orgId { get; set; }
        /// <summary>
        /// 来源平台： kuaijidaoshi，47云或者tplus
        /// </summary>
        public string originCode { get; set; }
        /// <summary>
        /// 合作厂商的标签
        /// </summary>
        public string partnerCode { get; set; }
    }

}
