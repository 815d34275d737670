namespace Ufida.T.SM.Top.Interface
{
    /// <summary>Installs an open-platform app package in an application domain of its own.</summary>
    public interface ITopAppNewAppDomainObjectService
    {
        void InitPath(string unzippath, string dllrunpath);

        object Invoke(string appKey, string connStr, bool isAppUpdate);

        void CopyDlltoServer(string sourcefullFilePath, string targetFullFileName);
    }
}
