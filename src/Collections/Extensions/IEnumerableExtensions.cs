/*
 * Runs an action on each item in order, enumerating the sequence once and right away; a null
 * sequence throws at once.
 */
using System;
using System.Collections.Generic;

namespace BRINOVIO.Common.Collections.Extensions
{
    public static class IEnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> enumeration, Action<T> action)
        {
            foreach (T item in enumeration)
            {
                action(item);
            }
        }
    }
}
