using Ufida.T.AA.DTO;

namespace Ufida.T.AA.Interface
{
    public interface ICurrencyService
    {
        CurrencyDTO GetNative();
    }
}
