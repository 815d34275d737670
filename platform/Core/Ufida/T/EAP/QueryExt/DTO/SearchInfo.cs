namespace Ufida.T.EAP.QueryExt.DTO
{
    public enum SearchStyle { Normal, Advanced }

    /// <summary>查询（ID 为空串即没有）。</summary>
    public class SearchInfo
    {
        private string id = string.Empty;

        public string ID { get { return id; } set { id = value; } }
    }
}
