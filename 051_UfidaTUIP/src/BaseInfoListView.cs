namespace Ufida.T.UIP
{
    /// <summary>
    /// 基础资料档案列表界面基类
    /// </summary>
    public abstract class BaseInfoListView : ViewBase
    {
      
        /// <summary>
        /// 初始化列表
        /// </summary>
        protected abstract void InitListData();

        /// <summary>
        /// 刷新树
        /// </summary>
        protected abstract void InitTreeData();

        /// <summary>
        /// 查询
        /// </summary>
        protected abstract void Find();

        /// <summary>
        /// 导入
        /// </summary>
        protected abstract void Import();

        /// <summary>
        /// 下载模板
        /// </summary>
        protected abstract void DownloadImportTemplate();

        /// <summary>
        /// 导出
        /// </summary>
        protected abstract void Export();

        /// <summary>
        /// 显示指定列
        /// </summary>
        protected abstract void InitColumnSet();

        /// <summary>
        /// Empty hook that list views may override; it is separate from the abstract InitColumnSet.
        /// </summary>
        protected virtual void ColumnSet() { }
    }
}
