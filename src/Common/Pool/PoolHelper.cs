/*
 * Wraps creation of an ExpandablePool for a component prefab and a pre-creation count behind
 * IPool.
 */
using UnityEngine;

namespace Common.Pool
{
    public static class PoolHelper
    {
        public static IPool<T> CreatePool<T>(T prefab, int preCreation) where T : Component, IItemPool<T>
        {
            return new ExpandablePool<T>(prefab, preCreation);
        }
    }
}
