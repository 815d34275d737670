namespace Ufida.T.SM.Login.Interface
{
    /// <summary>加密狗（licence device）。</summary>
    public interface IDogWrapper
    {
        string GetMyDogIDString();
    }
}
