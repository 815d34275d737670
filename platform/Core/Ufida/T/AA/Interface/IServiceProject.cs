/*
 * Service project contract with a single fetch by ID.
 */
using Ufida.T.AA.DTO;

namespace Ufida.T.AA.Interface
{
    public interface IServiceProject
    {
        ServiceProjectDTO FindById(object id);
    }
}
