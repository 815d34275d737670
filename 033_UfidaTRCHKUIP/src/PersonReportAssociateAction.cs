/*
 * Stores the client's search keywords in the web-session cache under the request's session id, and
 * answers with an empty YlfxLoadInfo.
 */
using System.Collections.Generic;
using Ufida.T.EAP.Aop;
using Ufida.T.RCHK.DTO;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Cache.Interface;
using Ufida.T.EAP.VCache;

namespace Ufida.T.RCHK.UIP
{
    public class PersonReportAssociateAction:AbsAction<YlfxRequestContext,YlfxLoadInfo>
    {
        protected override void ExternalExcute(YlfxRequestContext paras)
        {
            YlfxLoadInfo loadInfo = new YlfxLoadInfo();
            // ReturnData is set before the cache write, so if the write fails, Excute still has an
            // empty result to serialize.
            NeedSerializerReturnData = true;
            ReturnData = loadInfo;
            string key = paras.sessionId;
            var cacheservice = ServiceFactory.getService<ICacheService>();
            // A missing or empty keyword list leaves any earlier cached entry untouched.
            if (paras.searchKeywords != null && paras.searchKeywords.Count > 0)
            {
                cacheservice.Set(key, paras.searchKeywords, DataType.DATASET, CacheLevel.WEBSESSION);
            }
        }

        private Dictionary<string, string> GetWhereDic(YlfxRequestContext paras)
        {
            Dictionary<string, string> pairDic = new Dictionary<string, string>();
            return pairDic;
        }
    }
}
