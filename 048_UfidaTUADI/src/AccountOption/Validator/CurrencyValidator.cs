/*
 * Declares an internal class, CurrencyValidator, that has no members.
 */
namespace Ufida.T.UA.DI.AccountOption.Validator
{
    class CurrencyValidator
    {
    }
}
