using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA
{
    /// <summary>The service-project archive as the project stored-value jobs read it: a project of AA_ServiceProject with its inventory.</summary>
    public class ServiceProjectService : IServiceProject
    {
        public ServiceProjectDTO FindById(object id)
        {
            return (ServiceProjectDTO)new NewDTOPersister().SearchByID(new ServiceProjectDTO(), id, new OqlCommand { IncludeAssociation = true });
        }
    }
}
