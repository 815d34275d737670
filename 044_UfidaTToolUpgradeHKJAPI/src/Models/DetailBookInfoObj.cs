namespace Ufida.T.Tool.Upgrade.HKJAPI.Models
{
    //如果请求成功，返回如下结构
    public class DetailBookInfoObj
    {
        //账套ID
        public string id { get; set; }
        //账套名称
        public string bookName { get; set; }
        //现金流量开账期间
        public string cashFlowOpeningPeriod { get; set; }
        //账套业务类型
        public string acctgTransGroup { get; set; }
        //账套会计系统标签
        public string accountingSystemAsTag { get; set; }
        //会计系统名称
        public string accountingSystemName { get; set; }
        //会计期间年月
        public string startPeriod { get; set; }
        //启用期间
        public string currentPeriod { get; set; }
        //审核人姓名
        public string approverName { get; set; }
        //制单人姓名
        public string bookkeeperName { get; set; }
        //出纳员姓名
        public string casherName { get; set; }
        //编码规则
        public string taxiationAgentSecret { get; set; }
        //账套编码
        public string bookCode { get; set; }
        /// <summary>
        /// 一级编码规则
        /// </summary>
        public string level1 { get; set; }
        /// <summary>
        /// 二级编码规则
        /// </summary>
        public string level2 { get; set; }
        /// <summary>
        /// 三级编码规则
        /// </summary>
        public string level3 { get; set; }
        /// <summary>
        /// 四级编码规则
        /// </summary>
        public string level4 { get; set; }
        /// <summary>
        /// 五级编码规则
        /// </summary>
        public string level5 { get; set; }
        /// <summary>
        /// 六级编码规则
        /// </summary>
        public string level6 { get; set; }
        /// <summary>
        /// 纳税人识别号
        /// </summary>
        public string taxNo { get; set; }
        /// <summary>
        /// 会计准则
        /// </summary>
        public string industryStandard { get; set; }
        /// <summary>
        /// 记账凭证编码方式
        /// </summary>
        public string addtax { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public string orgName { get; set; }
        /// <summary>
        /// 征收单位
        /// </summary>
        public string taxGeoName { get; set; }
        /// <summary>
        /// 凭证必填项(0:凭证日期与单据日期可以调整,1:凭证日期与单据日期不可以调整)
        /// </summary>
        public string useVoucherCheck { get; set; }
        /// <summary>
        /// 是否可以修改开账期间
        /// </summary>
        public string canUpdateOpeningPeriod { get; set; }
        /// <summary>
        /// 是否可以修改会计准则
        /// </summary>
        public string canUpdateAccountsystem { get; set; }
        /// <summary>
        /// 是否可以修改账套业务类型
        /// </summary>
        public string canUpdateAcctgTransCategory { get; set; }
    }
}
