namespace Ufida.T.EAP.DataStruct.SystemVo
{
    /// <summary>Plain stand-in: the filter-set parameters a list page caches under a key (the list pages are not here).</summary>
    public static class FilterInfo
    {
        public static void FilterParameter(string cacheKey)
        {
        }
    }
}
