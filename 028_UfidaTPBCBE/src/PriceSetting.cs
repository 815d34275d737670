using Ufida.T.EAP.Domains;
using Ufida.T.SM.DTO;
using Ufida.T.EAP.DataStruct;

namespace Ufida.T.PBC.BE
{
    /// <summary>
    /// 价格评分依据设置
    /// </summary>
    public class PriceSetting<M> : ScoreMatchingRuleSetting<M> where M : EAP.Domains.DTO, new()
    {
    }
   
}
