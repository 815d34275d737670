using Ufida.T.EAP.Domains;

namespace Ufida.T.WA.DTO
{
    /// <summary>
    /// Request from a phone pay query. It carries the query password, password change fields, the
    /// date range, the selected pay category and the text-message code.
    /// </summary>
    public class MbWinXinRequestEntity
    {
        /// <summary>
        /// 是否已选择
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        /// 薪资密码
        /// </summary>
        public string WagePwd { get; set; }
        /// <summary>
        /// 薪资原密码
        /// </summary>
        public string WagePwdOld { get; set; }
        /// <summary>
        /// 薪资新密码
        /// </summary>
        public string WagePwdNew { get; set; }
        /// <summary>
        /// 查询起始日期
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 查询截止日期
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 用户选中的薪资类别id
        /// </summary>
        public string WageClassID { get; set; }
        /// <summary>
        /// 用户手机号
        /// </summary>
        public string UserMobileNum { get; set; }
        /// <summary>
        /// 验证码
        /// </summary>
        public string PwdCode { get; set; }
    }
}
