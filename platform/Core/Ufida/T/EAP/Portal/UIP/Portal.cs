// Stand-in for the platform portal page service: the sign-in stand-in keeps no page registration, so there is nothing to release.
namespace Ufida.T.EAP.Portal.UIP
{
    public class Portal
    {
        public void UnRegisterPage()
        {
        }
    }
}
