using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.Aop.Util
{
    /// <summary>
    /// 缓存同步消息：某表（MsgType）的某项（Name）按规则（RuleID）清除缓存，TemplateParamValues 填入缓存名模板，
    /// Keys 为要移除的记录键（KeyType 为 int/long 时按数值比较）
    /// </summary>
    [Serializable]
    public class MsgBody
    {
        public string ID { get; set; }
        public string MsgType { get; set; }
        public string Name { get; set; }
        public int RuleID { get; set; }
        public string[] TemplateParamValues { get; set; }
        public List<object> Keys { get; set; }
        public string KeyType { get; set; }
    }
}
