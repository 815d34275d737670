namespace Ufida.T.EAP.Interface
{
    /// <summary>Business adapter questions (field permissions); no class of the repo implements it.</summary>
    public interface IBusinessAdpterService
    {
        /// <summary>Comma-separated field names the user may not see on a menu.</summary>
        string GetNotAuthFieldString(string userId, string menuCode, int authType);

        string GetNotAuthFieldString(string userId, string menuCode);
    }
}
