
namespace Ufida.T.EAP.Privilege.Interface
{
    public interface IUserService
    {
        Ufida.T.EAP.Privilege.UserDTO GetCurrentUser();
    }
}
