namespace Ufida.T.EAP.QueryExt.DTO
{
    /// <summary>Names of the search caches.</summary>
    public static class SearchCacheKey
    {
        public const string SearchSqlKey = "SearchSqlKey";
    }
}
