/*
 * Calls user/initHkjApp for one organization and book through HKJApiBase and parses the reply into
 * HkjAppInfoObj. Unlike the other lookups, errors are not caught here.
 */
using Ufida.T.Tool.Upgrade.HKJAPI.Models;
using Newtonsoft.Json;


namespace Ufida.T.Tool.Upgrade.HKJAPI
{
    public class InitHkjAppApi : HKJApiBase
    {
        public InitHkjAppApi(string orgAccount, string nodeToken = "", string bookCode = "0") : base(orgAccount, nodeToken, bookCode)
        {
            m_methodUrl = "user/initHkjApp";
        }

        public HkjAppInfoObj GetResult()
        {
            return JsonConvert.DeserializeObject<HkjAppInfoObj>(GetResultString());
        }
    }
}
