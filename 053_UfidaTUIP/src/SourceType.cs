namespace Ufida.T.UIP
{
    /// <summary>
    /// 数据来源枚举
    /// </summary>
    public enum SourceType
    {
        /// <summary>
        /// 空的定义，原初始化时，变量如果没有赋值的情况下赋此值
        /// </summary>
        None = 0,

        /// <summary>
        /// 来自列表
        /// </summary>
        FromList = 1,

        /// <summary>
        /// 来自参照
        /// </summary>
        FromRef = 2,

        /// <summary>
        /// 来自菜单
        /// </summary>
        FromMenu = 3,

        /// <summary>
        /// 来自明细表
        /// </summary>
        FromDetail = 4,

        /// <summary>
        /// 来自报表
        /// </summary>
        FromReport = 5,
        
        /// <summary>
        /// 来自单据生成
        /// </summary>
        FromGeneration = 6,
        
        /// <summary>
        /// 来自单据关联
        /// </summary>
        FromAssociation = 7,

        /// <summary>
        /// 来自动态表头
        /// </summary>
        FromAction = 8,

        /// <summary>
        /// 来单据查询界面
        /// </summary>
        FromVoucherQuery = 9,

        /// <summary>
        /// 来自未审核单据批量审核界面
        /// </summary>
        FromUnauditVoucher = 10,

        /// <summary>
        /// 来自消息
        /// </summary>
        FromMessage = 11,


        FromSearch = 12,

        /// <summary>
        /// 来自帮助文档
        /// </summary>
        FromEsn = 13



    }
}
