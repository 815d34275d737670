/*
 * Finds companion types by name prefix inside the assembly of a named type and returns one
 * instance of each. Types that fail to construct are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.Aop;

namespace Ufida.T.UA
{
    /// <summary>
    /// 按“类型全名 + For + 后缀”的约定创建扩展操作实例（同 047、048 各自的 UaUtil，后缀不限）：在定义 common 的程序集里找，
    /// para 为 null 时用无参构造，否则以 para 构造；按类名排序。
    /// </summary>
    public static class UaUtil
    {
        public static IList<object> SMUtil(string common, object para)
        {
            Type owner = ServiceFactory.FindType(common);
            IList<object> list = new List<object>();
            // An unknown common name gives an empty list, not null.
            if (owner == null) return list;
            // Example: for common "A.B", a type named "A.BForSale" matches but "A.B.ForSale" does
            // not; interfaces count as abstract and are skipped.
            foreach (Type type in owner.Assembly.GetTypes().Where(t => t.FullName.StartsWith(common + "For") && !t.IsAbstract).OrderBy(t => t.FullName))
            {
                try
                {
                    // The true flag allows a non-public parameterless constructor; any constructor
                    // failure is swallowed, so that type is left out.
                    list.Add(para == null ? Activator.CreateInstance(type, true) : Activator.CreateInstance(type, para));
                }
                catch
                {
                }
            }
            return list;
        }
    }
}
