namespace Ufida.T.EAP.Domains
{
    /// <summary>Plain stand-in for the DTO persister (the persistence piece brings the real one): finds nothing.</summary>
    public class NewDTOPersister
    {
        public object SearchByID(DTO dto, object id, OqlCommand command)
        {
            return null;
        }
    }
}
