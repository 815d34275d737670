/*
 * Adds one query: whether the account service runs with multiple organisations.
 */
namespace Ufida.T.SM.Interface
{
    public partial interface IAccountService
    {
        bool IsMultiOrgan();
    }
}
