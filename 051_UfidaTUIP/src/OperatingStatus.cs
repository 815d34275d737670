namespace Ufida.T.UIP
{
    /// <summary>
    /// 作用：提供基本的操作类型，不同的操作类型执行的业务逻辑是不一样的
    /// 场合：操作模板执行操作时会使用
    /// </summary>
    public enum OperatingStatus
    {
        /// <summary>
        /// 新增
        /// </summary>
        New = 0,
        /// <summary>
        /// 编辑
        /// </summary>
        OnUpdating = 1,
        /// <summary>
        /// 保存
        /// </summary>
        Create = 2,
        /// <summary>
        /// 更新
        /// </summary>
        Update = 3,
        /// <summary>
        /// 审核
        /// </summary>
        Audit = 4,
        /// <summary>
        /// 弃审
        /// </summary>
        Unaudit = 5,
        /// <summary>
        /// 第一张
        /// </summary>
        FistPage = 6,
        /// <summary>
        /// 最后一张
        /// </summary>
        LastPage = 7,
        /// <summary>
        /// 激活
        /// </summary>
        Active = 8,
        /// <summary>
        /// 停用
        /// </summary>
        Stop = 9,
        /// <summary>
        /// 修改
        /// </summary>
        Modify =10
    }
}
