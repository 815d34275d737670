/*
 * Routes a to-do query to the IToBeAudit plugins whose namespace holds the name's leading letters
 * as a whole segment, leaving itself out so it never calls itself.
 */
using System.Linq;
using Ufida.T.BAP.BusinessApplication.Runtime;
using Ufida.T.PRT.Interface;

namespace Ufida.T.PRT
{
    /// <summary>
    /// 待审单据：按 ToBeAuditName（单据类型编码，如 WA08）交给该模块（编码开头的字母，WA）的待审服务——命名空间里有这一段的 IToBeAudit；
    /// 第一个给出结果的作答，没有时为 null。
    /// </summary>
    public class ToBeAuditDispatcher : IToBeAudit
    {
        public ToBeAuditResult Execute(ToBeAuditQuery c)
        {
            // For "ST1001", TakeWhile stops at '1' and gives "ST", which matches Ufida.T.ST.X but
            // not Ufida.T.STX. A null name or a name that starts with a digit gives "", which
            // matches nothing.
            string module = new string((c.ToBeAuditName ?? string.Empty).TakeWhile(char.IsLetter).ToArray());
            return Plugins.Of<IToBeAudit>(t => t != typeof(ToBeAuditDispatcher) && module.Length > 0 && ("." + t.Namespace + ".").Contains("." + module + "."))
                .Select(s => s.Execute(c)).FirstOrDefault(r => r != null);
        }
    }
}
