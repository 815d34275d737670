/*
 * Declares the task service type; the class has no members of its own.
 */
using Ufida.T.EAP.WF.BP;
using Ufida.T.EAP.WF.DTO;
using Ufida.T.EAP.WF.Interface;

namespace Ufida.T.EAP.WF.Services {
    public class WFTaskService:IWFTaskService {
    }
}
