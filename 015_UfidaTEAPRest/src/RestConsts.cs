/*
 * Holds the error code strings the service returns in Error.Code; GetToken compares against the
 * literal equal to EX_SM_0004 to decide whether to log in again.
 */
namespace Ufida.T.EAP.Rest
{
    /// <summary>
    /// 错误编码
    /// </summary>
    public class RestConsts
    {
        public const string EX_SM_0001 = "EXSM0001";
        public const string EX_SM_0002 = "EXSM0002";
        public const string EX_SM_0003 = "EXSM0003";
        public const string EX_SM_0004 = "EXSM0004";
        public const string EX_SM_0005 = "EXSM0005";
        public const string EX_SV_0001 = "EXSV0001";
        public const string EX_SV_0002 = "EXSV0002";
        public const string EX_SV_0003 = "EXSV0003";
    }
}
