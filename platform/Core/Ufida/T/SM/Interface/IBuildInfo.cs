namespace Ufida.T.SM.Interface
{
    /// <summary>产品的编译信息</summary>
    public interface IBuildInfo
    {
        Ufida.T.EAP.DataStruct.Context.PatchBuildInfo GetPatchBuildInfo();
        Ufida.T.EAP.DataStruct.Context.PatchBuildInfo GetProductBuildInfo();
    }
}
