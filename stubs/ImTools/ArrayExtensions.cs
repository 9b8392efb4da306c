/*
 * Stand-in for the part of DryIoc's ImTools that the portal uses, which NuGet does not serve here:
 * ForEach on an array, running the action on each element in order.
 */
using System;

namespace ImTools
{
    public static class ArrayExtensions
    {
        public static void ForEach<T>(this T[] source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
            }
        }
    }
}
