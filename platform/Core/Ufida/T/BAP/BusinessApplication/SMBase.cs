/*
 * After an account's data is cleared, AccountClearDispatcher gives every registered
 * AccountClearBaseOperator plugin the target database, then calls its list overload. Subclasses
 * override either overload. The list overload defaults to the parameterless one, which returns
 * true.
 */
using System.Collections.Generic;
using System.Linq;
using Ufida.T.BAP.BusinessApplication.Runtime;
using Ufida.T.EAP.Domains;

namespace Ufida.T.BAP.BusinessApplication.SMBase
{
    /// <summary>清空账套数据的操作：清完所选的项目（枚举项）后调用</summary>
    public abstract class AccountClearBaseOperator
    {
        /// <summary>被清空的账套的数据源</summary>
        public string TargetAccountDB { get; set; }

        public virtual bool PreClearOperator()
        {
            return true;
        }

        public virtual bool AfterClearOperator()
        {
            return true;
        }

        public virtual bool AfterClearOperator(List<EnumItem> enumItemList)
        {
            return AfterClearOperator();
        }
    }

    /// <summary>清空账套数据之后：每个清空操作 AfterClearOperator，全部成功时为 true</summary>
    public static class AccountClearDispatcher
    {
        public static bool AfterClear(string targetAccountDB, List<EnumItem> enumItemList)
        {
            bool ok = true;
            foreach (AccountClearBaseOperator o in Plugins.Of<AccountClearBaseOperator>())
            {
                o.TargetAccountDB = targetAccountDB;
                // &= does not short-circuit, so a false result does not stop the remaining
                // operators. Any false makes the overall result false, and having no plugins gives
                // true.
                ok &= o.AfterClearOperator(enumItemList);
            }
            return ok;
        }
    }
}
