/*
 * Returns a shuffled copy of a list and leaves the input list unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bueffeln
{
    /// <summary>
    /// https://forums.xamarin.com/discussion/159/shuffling-list-extension-method
    /// </summary>
    public static class ListExtensions
    {
        public static List<T> Scramble<T>(this List<T> list)
        {
            var rand = new Random();
            // Each element gets one random double as its sort key, and OrderBy sorts by those
            // keys.
            return list.OrderBy(a => rand.NextDouble()).ToList();
        }
    }
}
