namespace Ufida.T.SM.FunctionEnableSetting.Interface
{
    public interface IFunctionEnable
    {
        Ufida.T.SM.AccountInfo.DTO.AccInformationDTO GetAccountInfo(string sysId, string functionCode);
    }
}
