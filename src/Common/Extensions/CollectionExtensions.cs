/*
 * Extension helpers for sequences: lazy shuffling, uniform and weighted random picks, wrapping
 * next and previous lookups, and a float sum and an int max over projected values. Several helpers
 * enumerate the source more than once, through Count, IndexOf or Sum, so the sequence must yield
 * the same items on each pass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Common.Extensions
{
    public static class CollectionExtensions
    {
        public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> source)
        {
            return source.Shuffle(new System.Random());
        }

        public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> source, System.Random rng)
        {
            return source.ShuffleIterator(rng);
        }

        private static IEnumerable<T> ShuffleIterator<T>(this IEnumerable<T> source, System.Random rng)
        {
            // The source is copied to a list once, so it is read only once and the caller's
            // collection is never reordered.
            List<T> buffer = source.ToList();

            for (int i = 0; i < buffer.Count; i++)
            {
                // Lazy Fisher-Yates: pick j from the unvisited tail i..Count-1, yield that item,
                // then copy the item at i into slot j so it stays available. For example, with
                // [a,b,c] and j=2, c is yielded and the buffer becomes [a,b,a]; the next step then
                // chooses between b and a.
                int j = rng.Next(i, buffer.Count);
                yield return buffer[j];
                buffer[j] = buffer[i];
            }
        }

        public static T[] ToArray<T>(this Array arr)
        {
            // A plain cast, so it throws when the array cannot be cast to T[].
            return (T[])arr;
        }

        public static T Random<T>(this IEnumerable<T> collection)
        {
            // The int overload of Range excludes its upper bound, so indices run from 0 to
            // Count-1. An empty collection gives index 0, and ElementAtOrDefault returns default.
            return collection.ElementAtOrDefault(UnityEngine.Random.Range(0, collection.Count()));
        }

        public static T NextOf<T>(this IEnumerable<T> collection, T item)
        {
            // Wraps from the last element to the first; for [a,b,c], the item after c is a. An
            // item that is absent has IndexOf -1, so the first element is returned.
            return collection.ElementAtOrDefault(
                collection.IndexOf(item) + 1 != collection.Count()
                    ? collection.IndexOf(item) + 1
                    : 0);
        }

        public static T PrevOf<T>(this IEnumerable<T> collection, T item)
        {
            // Wraps from the first element to the last. An absent item gives -2, which is
            // negative, so it also returns the last element.
            return collection.ElementAtOrDefault(
                collection.IndexOf(item) - 1 >= 0
                    ? collection.IndexOf(item) - 1
                    : collection.Count() - 1);
        }

        public static T Random<T>(this IEnumerable<T> collection, System.Random random)
        {
            // System.Random.Next excludes its upper bound, so this also picks an index from 0 to
            // Count-1.
            return collection.ElementAtOrDefault(random.Next(0, collection.Count()));
        }

        public static T Random<T>(this IEnumerable<T> collection, Func<T, float> sumGetterFunc)
        {
            // The float overload of Range can return exactly 1, so the draw can equal the total
            // weight, and the <= test below still matches the last positive-weight item.
            return collection.Random(sumGetterFunc, () => UnityEngine.Random.Range(0f, 1f));
        }

        public static T Random<T>(this IEnumerable<T> collection, Func<T, float> sumGetterFunc, System.Random rnd)
        {
            return collection.Random(sumGetterFunc, () => (float)rnd.NextDouble());
        }

        /// <summary>
        /// Weighted pick: scale a 0..1 draw by the total weight, then walk the running sum until it
        /// reaches the draw. For example, weights 1 and 3 with a draw of 0.5 give 2: the first item
        /// is skipped (0+1 &lt; 2) and the second is returned (1+3 &gt;= 2). An empty collection
        /// returns default.
        /// </summary>
        private static T Random<T>(this IEnumerable<T> collection, Func<T, float> sumGetterFunc, Func<float> rnd01Func)
        {
            float rndValue = rnd01Func() * collection.Sum(element => sumGetterFunc(element));
            float result = 0.0f;

            foreach (var item in collection)
            {
                float sumPart = sumGetterFunc(item);
                if (rndValue <= result + sumPart)
                {
                    return item;
                }

                result += sumPart;
            }

            return default(T);
        }

        public static float Sum<T>(this IEnumerable<T> collection, Func<T, float> sumGetterFunc)
        {
            float result = 0.0f;

            foreach (var item in collection)
            {
                result += sumGetterFunc(item);
            }

            return result;
        }

        public static int Max<T>(this IEnumerable<T> collection, Func<T, int> maxGetterFunc)
        {
            // Starts at int.MinValue, which is also the result for an empty collection.
            int maxValue = int.MinValue;

            foreach (var item in collection)
            {
                int value = maxGetterFunc(item);

                if (value > maxValue)
                {
                    maxValue = value;
                }
            }

            return maxValue;
        }

        public static int IndexOf<T>(this IEnumerable<T> collection, T element)
        {
            // Copies the whole sequence to a list on every call and compares with default
            // equality, returning -1 when the element is absent.
            return collection.ToList().IndexOf(element);
        }
    }
}
