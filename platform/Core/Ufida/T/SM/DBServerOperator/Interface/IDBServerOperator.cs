namespace Ufida.T.SM.DBServerOperator.Interface
{
    /// <summary>The DB server agent as its remote callers see it (the members they call).</summary>
    public interface IDBServerOperator
    {
        string GetDataDirectory(string idNumber);

        bool CheckNetWork(string idNumber, string server);
    }
}
