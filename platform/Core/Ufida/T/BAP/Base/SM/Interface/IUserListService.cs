// The users list's service (037's users and groups page): the platform's UserService answers it.
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Privilege.DTO;

namespace Ufida.T.BAP.Base.SM.Interface
{
    public interface IUserListService
    {
        UserDTO FindById(object id);
        void Delete(UserDTO dto);
        UFTable FindTable(string selectedFields, string whereOql);
        UFTable FindPage(out int totalCount, out int totalPage, string whereOql, int currentPage, int pageSize, string selectedFields, string aggregateFields);
    }
}
