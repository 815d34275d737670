/*
 * Gives any IList a ForEach that runs an action on each item.
 */
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.Domains
{
    /// <summary>对 DTO 明细集合（IList）逐项处理。</summary>
    public static class ListExtensions
    {
        public static void ForEach<T>(this IList<T> items, Action<T> action)
        {
            // A null list throws here.
            foreach (T item in items) action(item);
        }
    }
}
