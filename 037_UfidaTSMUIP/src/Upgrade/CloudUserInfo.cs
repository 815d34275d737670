/*
 * Plain data holder for a cloud user's UserName, Password, Name and CloudUserId.
 */
namespace Ufida.T.SM.UIP.Upgrade
{
    public class CloudUserInfo
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }
        public string CloudUserId { get; set; }
    }
}
