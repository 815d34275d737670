using System;
using System.Collections.Generic;
using Ufida.T.Tool.Upgrade.HKJAPI.Models;
using Newtonsoft.Json;
namespace Ufida.T.Tool.Upgrade.HKJAPI
{
    /// <summary>
    ///     固定资产接口
    /// </summary>
    public class AssetApi : HKJApiBase
    {
        /// <summary>
        /// 固定资产接口（构造函数）
        /// </summary>
        /// <param name="orgAccount">组织账号</param>
        /// <param name="nodeToken">节点Token</param>
        /// <param name="bookCode">账套代码</param>
        public AssetApi(string orgAccount, string nodeToken = "", string bookCode = "0")
            : base(orgAccount, nodeToken, bookCode)
        {
            m_methodUrl = "trans/asset/FixedAsset";
            pageSize = 200;
            pageNo = 0;
        }

        /// <summary>
        /// 每页大小
        /// </summary>
        protected int pageSize;

        /// <summary>
        /// 页码
        /// </summary>
        protected int pageNo;

        /// <summary>
        /// Api获取结果列表值
        /// </summary>
        /// <param name="arr">参数数组依次为：期间，账套ID</param>
        /// <returns>AssetObj泛型</returns>
        public override IList<object> GetResultList(params string[] arr)
        {
            List<object> result = new List<object>();
            try
            {
                // Parameters are set by key, so each call on an instance starts again from page 0.
                // Later pages overwrite pageNo in place.
                pageNo = 0;
                ParamDic["period"] = arr[0];
                ParamDic["pageSize"] = pageSize.ToString();
                ParamDic["pageNo"] = pageNo.ToString();
                ParamDic["ACCOUNTBOOK"] = arr[1];
                AssetListObj jsonObj = Newtonsoft.Json.JsonConvert.DeserializeObject<AssetListObj>(GetResultString());
                if (jsonObj != null && jsonObj.AssetList != null && jsonObj.AssetList.Count > 0)
                {
                    result.AddRange(jsonObj.AssetList);
                }
                // Pages are zero-based. With totalCount 450 and pageSize 200, the ratios are
                // 450/200, then 450/400, then 450/600, so pages 1 and 2 are fetched. A null
                // jsonObj ends the loop.
                while (jsonObj != null && Math.Ceiling((decimal)jsonObj.totalCount / (pageSize * (pageNo + 1))) > 1)
                {
                    pageNo = pageNo + 1;
                    ParamDic["pageNo"] = pageNo.ToString();
                    jsonObj = Newtonsoft.Json.JsonConvert.DeserializeObject<AssetListObj>(GetResultString());
                    if (jsonObj != null && jsonObj.AssetList != null && jsonObj.AssetList.Count > 0)
                    {
                        result.AddRange(jsonObj.AssetList);
                    }
                }
            }
            catch (Exception ep)
            {
                throw ep;
            }
            return result;
        }
    }
}
