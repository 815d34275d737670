using System;
using System.Collections.Generic;
using Ufida.T.Tool.Upgrade.HKJAPI.Models;
using Newtonsoft.Json;
namespace Ufida.T.Tool.Upgrade.HKJAPI
{
    /// <summary>
    /// 固定资产类别接口
    /// </summary>
    public class AssetClassApi : HKJApiBase
    {
        /// <summary>
        /// 固定资产类型接口（构造函数）
        /// </summary>
        /// <param name="orgAccount">组织账号</param>
        /// <param name="nodeToken">节点Token</param>
        /// <param name="bookCode">账套代码</param>
        public AssetClassApi(string orgAccount, string nodeToken = "", string bookCode = "0")
            : base(orgAccount, nodeToken, bookCode)
        {
            m_methodUrl = "gql/fixedAssetType/byName";
        }

        /// <summary>
        /// Api获取结果列表值
        /// </summary>
        /// <param name="arr">参数数组依次为：账套ID</param>
        /// <returns>AssetClassObj泛型</returns>
        public override IList<object> GetResultList(params string[] arr)
        {
            IList<object> result = new List<object>();
            try
            {
                // A second call on the same instance replaces the account book value. A null response
                // or list throws in the loop.
                ParamDic["ACCOUNTBOOK"] = arr[0];
                AssetClassListObj jsonObj = Newtonsoft.Json.JsonConvert.DeserializeObject<AssetClassListObj>(GetResultString());
                foreach (AssetClassObj item in jsonObj.AssetClassList)
                {
                    result.Add(item);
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
