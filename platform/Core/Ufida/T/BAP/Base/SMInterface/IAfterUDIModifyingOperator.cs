/*
 * Describes user-defined items and passes a changed list to every registered
 * IAfterUDIModifyingOperator plugin.
 */
using System.Collections.Generic;

namespace Ufida.T.BAP.Base.SMInterface
{
    /// <summary>一项自定义项</summary>
    public class UserDefineItemInfo
    {
        public string FieldName { get; set; }
        public string Title { get; set; }
        public bool IsPublic { get; set; }
        public bool beUsed { get; set; }
        public string VoucherIDs { get; set; }
    }

    /// <summary>自定义项改变之后的操作</summary>
    public interface IAfterUDIModifyingOperator
    {
        void Operate(IList<UserDefineItemInfo> list);
    }

    /// <summary>自定义项改变之后：每个自定义项操作 Operate</summary>
    public static class UDIModifyingDispatcher
    {
        public static void Operate(IList<UserDefineItemInfo> list)
        {
            // Every plugin gets the same list instance, so a change one plugin makes is seen by
            // the next; an exception from a plugin stops the rest.
            foreach (IAfterUDIModifyingOperator o in Ufida.T.BAP.BusinessApplication.Runtime.Plugins.Of<IAfterUDIModifyingOperator>()) o.Operate(list);
        }
    }
}
