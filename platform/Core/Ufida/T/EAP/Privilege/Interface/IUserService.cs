
namespace Ufida.T.EAP.Privilege.Interface
{
    public interface IUserService
    {
        Ufida.T.EAP.Domains.DTO GetCurrentUser();

        Ufida.T.EAP.Privilege.DTO.UserDTO FindById(object id);
    }
}
