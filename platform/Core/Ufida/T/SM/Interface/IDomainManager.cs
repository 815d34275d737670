/*
 * Returns the domain registration details as a single string-to-string map.
 */
using System.Collections.Generic;

namespace Ufida.T.SM.Interface
{
    /// <summary>域名注册信息（lanmeriaUser、lanmeriaUserId、accessToken、domainAll）</summary>
    public interface IDomainManager
    {
        Dictionary<string, string> GetDomainInfor();
    }
}
