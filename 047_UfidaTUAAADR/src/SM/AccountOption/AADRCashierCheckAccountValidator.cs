namespace Ufida.T.UA.AA.DR.SM.AccountOption
{
    /// <summary>
    /// 收银机启用校验 账套选项校验器（选项 CashierCheckAccount）：如 AADRCurrencyValidator，运行 UaUtil.SMUtil 按本类全名建的
    /// ...ForStore（AADRCashierCheckAccountValidatorForStore）。写在 047 里：047 的 UaUtil 只在本程序集里找“全名 + For + 后缀”的类。
    /// </summary>
    public class AADRCashierCheckAccountValidator : AADRCurrencyValidator
    {
    }
}
