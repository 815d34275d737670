/*
 * Reads the reply of a subscription lookup: a result flag, lists of rejected org and app ids, and
 * one entry per organization pairing orgId with the detail of its sub-application. Every detail
 * value, including dates and counts, is a string.
 */
using System.Collections.Generic;

namespace Ufida.T.Tool.Upgrade.HKJAPI.Models
{
    public class FindOrgSubAppObj
    {
        public bool result { get; set; }
        /// <summary>
        /// Both error lists hold untyped objects, so ids arrive in whatever form Json.NET gives
        /// them.
        /// </summary>
        public IList<object> errorOrgIdList { get; set; }
        public IList<object> errorAppIdList { get; set; }
        /// <summary>
        /// 子应用的明细列表
        /// </summary>
        public IList<OrgSubAppDetailListObj> orgSubAppDetailInfoList { get; set; }
    }

    /// <summary>
    /// orgSubAppDetailInfo is one object per organization, not a list.
    /// </summary>
    public class OrgSubAppDetailListObj
    {
        public OrgSubAppDetailObj orgSubAppDetailInfo { get; set; }
        public string orgId { get; set; }
    }

    /// <summary>
    /// 子应用明细情况
    /// </summary>
    public class OrgSubAppDetailObj
    {
        /// <summary>
        /// 授权人数
        /// </summary>
        public string amount { get; set; }
        /// <summary>
        /// 图片的url
        /// </summary>
        public string appLogo { get; set; }
        //截止日期
        public string endDate { get; set; }
        //应用的名称
        public string appName { get; set; }
        //授权人数
        public string customAmount { get; set; }
        //描述
        public string description { get; set; }
        //类型
        public string type { get; set; }
        //licesnse
        public string license { get; set; }
        //允许创建的人数
        public string extraLicense { get; set; }
        /// <summary>
        /// 计量单位
        /// </summary>
        public string customUnitName { get; set; }
        /// <summary>
        /// 应用的ID
        /// </summary>
        public string appId { get; set; }
        /// <summary>
        /// 授权类型
        /// </summary>
        public string authenticationType { get; set; }
        //开始时间
        public string startDate { get; set; }
        //状态 normal 正常
        public string status { get; set; }
    }
}
