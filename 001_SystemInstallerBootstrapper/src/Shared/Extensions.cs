using System;
using System.Collections.Generic;

namespace Shared
{
    public static class Extensions
    {
        /// <summary>Index of the first item that matches, or -1.</summary>
        public static int FindIndex<T>(this IList<T> list, Predicate<T> match)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (match(list[i]))
                    return i;
            }
            return -1;
        }
    }
}
