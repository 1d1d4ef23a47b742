using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Common.Pool
{
    /// <summary>
    /// Makes inactive copies of the prefab up front, hands out a free one (making another when none
    /// is free) and takes it back on PutBack.
    /// </summary>
    public sealed class ExpandablePool<T> : IPool<T> where T : Component, IItemPool<T>
    {
        private readonly T prefab;
        private readonly List<T> items = new List<T>();
        private readonly Stack<T> free = new Stack<T>();

        public ExpandablePool(T prefab, int preCreation)
        {
            this.prefab = prefab;
            for (int i = 0; i < preCreation; i++)
            {
                free.Push(Create());
            }
        }

        public int Size
        {
            get { return items.Count; }
        }

        public void PutBack(T item)
        {
            if (item == null || free.Contains(item))
            {
                return;
            }
            item.gameObject.SetActive(false);
            free.Push(item);
        }

        public T GetItem()
        {
            T item = null;
            while (free.Count > 0 && item == null)
            {
                item = free.Pop();
            }
            if (item == null)
            {
                item = Create();
            }
            item.gameObject.SetActive(true);
            return item;
        }

        public T GetItem(Vector3 spawnPosition, Quaternion spawnRotation)
        {
            T item = GetItem();
            item.transform.position = spawnPosition;
            item.transform.rotation = spawnRotation;
            return item;
        }

        public void Reset()
        {
            foreach (var item in items.Where(i => i != null))
            {
                PutBack(item);
            }
        }

        private T Create()
        {
            T item = Object.Instantiate(prefab);
            item.gameObject.SetActive(false);
            item.ExpandablePool = this;
            item.Init();
            items.Add(item);
            return item;
        }
    }
}
