using Ufida.T.EAP.Dal;

namespace Ufida.T.EAP.Domains
{
    /// <summary>The persister the code creates: DTOPersister on the current data source or on a given session.</summary>
    public class NewDTOPersister : DTOPersister
    {
        public NewDTOPersister() { }

        public NewDTOPersister(DBSession session) : base(session) { }

        /// <summary>The number of stored DTOs the where OQL selects.</summary>
        public new int GetCount(DTO dto, string whereOql)
        {
            return Count(dto, whereOql);
        }
    }
}
