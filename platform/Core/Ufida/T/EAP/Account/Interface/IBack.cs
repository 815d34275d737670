namespace Ufida.T.EAP.Account.Interface
{
    /// <summary>账套备份与打印附加信息</summary>
    public partial interface IBack
    {
        /// <summary>Row 0: the extra footer text and its show flag.</summary>
        Ufida.T.EAP.Data.UFTable GetPrintAdditionalInfo();
    }
}
