/*
 * A pool that hands out items, optionally at a position and rotation, and takes them back.
 */
using UnityEngine;

namespace Common.Pool
{
    public interface IPool<T>
    {
        int Size { get; }

        void PutBack(T item);

        T GetItem();

        T GetItem(Vector3 spawnPosition, Quaternion spawnRotation);
        
        void Reset();
    }
}
