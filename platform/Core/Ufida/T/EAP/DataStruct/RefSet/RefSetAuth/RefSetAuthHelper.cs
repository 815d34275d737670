namespace Ufida.T.EAP.DataStruct.RefSet.RefSetAuth
{
    /// <summary>Plain stand-in: no lookup is bound to a menu's field permissions here.</summary>
    public static class RefSetAuthHelper
    {
        public static string GetMenuCodeByName(string refObject)
        {
            return string.Empty;
        }
    }
}
