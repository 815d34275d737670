/*
 * Three salary password states with fixed consecutive values: NoSet, NeedSign and NoSign.
 */
namespace Ufida.T.WA.DTO
{
    public enum MBPersonEnableSalaryPassword
    {
        NoSet = 56188,
        NeedSign = 56189,
        NoSign = 56190,
    }
}
