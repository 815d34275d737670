namespace Ufida.T.EAP.Interface
{
    public interface IEntityFindService<T> where T : Ufida.T.EAP.Domains.DTO
    {
        T FindById(object id);
    }
}
