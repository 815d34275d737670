// Stand-in for the mobile app store controller: the cloud app store is not here, so it gets no app list.
namespace Ufida.T.MB.UIP
{
    public class AppStoreController
    {
        public object GetData()
        {
            return null;
        }
    }
}
