/*
 * Declares two members: one returns a DTO, and one takes an audit processor with a data status.
 */
using Ufida.T.EAP.Domains;
using Ufida.T.BAP.BusinessApplication.AuditProcess;
using Ufida.T.BAP.Base.AuditProcess.Interface;

namespace Ufida.T.UA.DI.AuditProcessor
{
    public interface IDIAuditProcessor
    {
        DTO GetDTO();
        void Process(AbstractAuditProcessor o, DataStatus dataStatus);
    }
}
