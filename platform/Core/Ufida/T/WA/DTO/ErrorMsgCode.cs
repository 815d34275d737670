namespace Ufida.T.WA.DTO
{
    /// <summary>The codes of the phone payslip's errors (054's Error(int) gives each its message).</summary>
    public enum ErrorMsgCode
    {
        Code1000 = 1000, Code1001, Code1002, Code1003, Code1004, Code1005, Code1006, Code1007, Code1008, Code1009, Code1010,
        Code2000 = 2000
    }
}
