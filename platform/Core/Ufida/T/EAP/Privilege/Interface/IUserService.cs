using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.Privilege.Interface
{
    public interface IUserService
    {
        DTO GetCurrentUser();
    }
}
