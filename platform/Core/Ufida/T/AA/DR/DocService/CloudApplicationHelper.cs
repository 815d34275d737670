using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.AA.DR.DocService
{
    /// <summary>Stand-in: the purchase of the cloud face-recognition devices. Not bought (refused) unless a test sets PriritroBought.</summary>
    public static class CloudApplicationHelper
    {
        public static bool PriritroBought;

        public static void HandlePriritroBuyInfo()
        {
            if (!PriritroBought) throw new BusinessException("Priritro: not bought");
        }
    }
}
