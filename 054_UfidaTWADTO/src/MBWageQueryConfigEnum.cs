/*
 * Three wage query sign modes; NeedSign and NoSign reuse names from MBPersonEnableSalaryPassword
 * but have different values.
 */
namespace Ufida.T.WA.DTO
{
    public enum MBWageQueryConfigEnum
    {
        NeedSign = 56191,
        AutoSign = 56192,
        NoSign = 56193
    }
}
