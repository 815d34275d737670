namespace Ufida.T.DR.Base
{
    /// <summary>Stand-in: the member balances are kept in clear here (the product's cipher and key are not here), so decrypting gives the value back.</summary>
    public static class DESSecurity
    {
        public static string DecryptString(string value) { return value; }
    }

    /// <summary>Records a failed call of an outside API (here: to the member log).</summary>
    public static class ApiExceptionService
    {
        public static void ApiExceptionHandler(string apiType, string code, System.Func<string, bool> retry, string uid, string error, string stackTrace, string json, int retryCount, int maxRetry)
        {
            LogContext.MemberLog.Error(apiType + " " + retry.Method.Name + " " + code + " " + uid + ": " + error);
        }
    }
}
