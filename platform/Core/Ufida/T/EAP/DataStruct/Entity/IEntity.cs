namespace Ufida.T.EAP.DataStruct.Entity
{
    /// <summary>An entity that creates, loads, updates and deletes itself.</summary>
    public interface IEntity
    {
        void Create();

        void Delete();

        void Load();

        void Update();
    }
}
