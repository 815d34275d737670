namespace Ufida.T.UIP
{
    /// <summary>
    /// 作用：单据来源方式
    /// </summary>
    public enum SourceType
    {
        /// <summary>
        /// 无
        /// </summary>
        None = 0,
        /// <summary>
        /// 列表
        /// </summary>
        FromList = 1,
        /// <summary>
        /// 单据参照
        /// </summary>
        FromRef = 2,
        /// <summary>
        /// 菜单
        /// </summary>
        FromMenu = 3,
        /// <summary>
        /// 卡片
        /// </summary>
        FromDetail = 4,
        /// <summary>
        /// 报表
        /// </summary>
        FromReport = 5,
        /// <summary>
        /// 生单
        /// </summary>
        FromGeneration = 6,
        /// <summary>
        /// 关联
        /// </summary>
        FromAssociation = 7,
        /// <summary>
        /// 行为点
        /// </summary>
        FromAction = 8,
        /// <summary>
        /// 单据查询
        /// </summary>
        FromVoucherQuery = 9,
        /// <summary>
        /// 未审核单据
        /// </summary>
        FromUnauditVoucher = 10,
        /// <summary>
        /// 消息
        /// </summary>
        FromMessage = 11,
        /// <summary>
        /// 搜索
        /// </summary>
        FromSearch = 12,
        /// <summary>
        /// 影像ESN单据
        /// </summary>
        FromEsn=13
    }
}
