using System;
using System.Collections.Generic;

namespace Ufida.T.AA.DR.Util
{
    public static class EnumerableExtensions
    {
        /// <summary>Runs the action on each item (as List.ForEach does, for any sequence).</summary>
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (T item in items) action(item);
        }
    }
}
