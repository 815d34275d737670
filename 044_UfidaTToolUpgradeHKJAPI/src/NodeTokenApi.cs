/*
 * Requests a node token for an organization from the token method. The constructor sets the domain
 * name, and setParam must then add the access token, plus an optional guest, before the request is
 * sent.
 */
using System;
using Newtonsoft.Json;
using Ufida.T.Tool.Upgrade.HKJAPI.Models;

namespace Ufida.T.Tool.Upgrade.HKJAPI
{
    public class NodeTokenApi : HKJApiBase
    {
        public NodeTokenApi(string orgAccount,string bookCode = "0") : base(orgAccount,"",bookCode)
        {
            m_methodUrl = "token";
            ParamDic.Add("domainName", orgAccount);
        }

        /// <summary>
        /// A null or empty guest leaves the guest key out of the query.
        /// </summary>
        public void setParam(string ciaToken,string guest = "")
        {
            ParamDic.Add("accessToken", ciaToken);
            if (!String.IsNullOrEmpty(guest))
            {
                ParamDic.Add("guest", guest);
            }
        }
    }
}
