namespace Ufida.T.SM.Interface
{
    public interface IAccountService
    {
        bool IsMultiOrgan();
    }
}
