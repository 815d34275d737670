namespace Ufida.T.EAP.QueryExt.DTO.Search
{
    /// <summary>Stand-in: 011's GroupItemInfoBE imports this namespace but calls none of its types.</summary>
    public static class SearchNamespace
    {
    }
}
