/*
 * Exposes the licence device's identifier as a string.
 */
namespace Ufida.T.SM.Login.Interface
{
    /// <summary>加密狗（licence device）。</summary>
    public partial interface IDogWrapper
    {
        string GetMyDogIDString();
    }
}
