namespace Ufida.T.EAP.Account.BE
{
    /// <summary>Names of the account tables.</summary>
    public static class ConstantName
    {
        public const string AccountTable = "EAP_Account";
    }
}
