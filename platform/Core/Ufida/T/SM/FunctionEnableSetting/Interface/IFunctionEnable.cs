namespace Ufida.T.SM.FunctionEnableSetting.Interface
{
    public interface IFunctionEnable
    {
        object GetAccountInfo(string sysId, string functionCode);
    }
}
