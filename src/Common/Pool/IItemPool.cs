/*
 * Implemented by pooled Unity components; the constraint requires T to be a component that
 * implements this interface itself.
 */
using UnityEngine;

namespace Common.Pool
{
    public interface IItemPool<T> where T : Component, IItemPool<T>
    {
        IPool<T> ExpandablePool { get; set; }

        void Init();

        void RemoveObject();

        string ToString();
    }
}
