/*
 * Finds each concrete program class that is assignable to T, has a public parameterless
 * constructor and passes the optional predicate, and returns a new instance of each, sorted by
 * full name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.Aop;

namespace Ufida.T.BAP.BusinessApplication.Runtime
{
    /// <summary>插件：程序里派生自（或实现）T、有无参构造（且合 where）的类，各一个实例</summary>
    public static class Plugins
    {
        private static readonly object Sync = new object();

        /// <summary>一次一个调用方查看程序的类（选项页从其工作线程同时查找中间件；Mono 同时初次查看同一批类会崩溃）</summary>
        public static List<T> Of<T>(Func<Type, bool> where = null)
        {
            // The lock covers the type scan and every constructor call.
            lock (Sync) return ServiceFactory.ProgramTypes()
                .Where(t => t.IsClass && !t.IsAbstract && typeof(T).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null && (where == null || where(t)))
                .OrderBy(t => t.FullName).Select(t => (T)Activator.CreateInstance(t)).ToList();
        }
    }
}
