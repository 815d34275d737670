namespace Ufida.T.EAP.Interface
{
    /// <summary>删除日志：清除某表数据前记下</summary>
    public interface IClearDelLogTable
    {
        void AddObjectDeleteLog(string tableName, string where);
    }
}
