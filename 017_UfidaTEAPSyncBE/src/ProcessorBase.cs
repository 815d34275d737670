/*
 * Base for table processors: each one runs through Invoke with a database session and a
 * ProcessorContext and returns a string.
 */
using System.Data.SQLite;

using Ufida.T.EAP.Logging;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Sync.DTO;

namespace Ufida.T.EAP.Sync.BE
{
    public abstract class ProcessorBase
    {

        protected ProcessorBase()
        {
        }
        public abstract string Invoke(DBSession session, ProcessorContext context);
    }
}
