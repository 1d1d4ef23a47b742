/*
 * Keeps a static registry of service objects keyed by type, holding at most one per type. Keys
 * come from typeof(T) at the call site, so an item added as its concrete type is found only by
 * that same type, not by an interface or base type. Clear disposes each non-null item and then
 * empties the registry, while Remove only drops the entry without disposing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Container
{
	public static class ContainerManager
	{
		private static readonly Dictionary<Type, IContainerItem> containerItems = new Dictionary<Type, IContainerItem>();

		public static void Add<T>(T service) where T : IContainerItem
		{
			var type = typeof (T);

			// A duplicate is logged as an error and the item already stored is kept.
			if (containerItems.ContainsKey(type))
			{
				Debug.LogError(string.Format("Failed add new item (type={0}, obj={1}) to the container " +
					"due to services (type={0}, obj={2}) already exist.", type, service, containerItems[type]));
			}
			else
			{
				containerItems.Add(type, service);
			}
		}

		public static void AddOrReplace<T>(T service) where T : IContainerItem
		{
			var type = typeof (T);

			// Unlike Add, this silently replaces the old item without disposing it.
			if (containerItems.ContainsKey(type))
			{
				containerItems.Remove(type);
			}
			
			containerItems.Add(type, service);
		}

		public static T Get<T>() where T : class, IContainerItem
		{
			var type = typeof(T);

			if (containerItems.ContainsKey(type))
			{
				return containerItems[type] as T;
			}
			
			Debug.LogError(string.Format("Container item {0} isn't exist in the container.", type));
			return null;
		}

		/// <summary>
		/// A miss here is only a warning and returns the caller's fallback, which is not stored.
		/// </summary>
		public static T Get<T>(T defaultService) where T : class, IContainerItem
		{
			var type = typeof(T);

			if (containerItems.ContainsKey(type))
			{
				return containerItems[type] as T;
			}

			Debug.LogWarning(string.Format("Container item {0} isn't exist in the container.", type));
			return defaultService;
		}
		
		public static bool Contains(Type type)
		{
			return containerItems.ContainsKey(type);
		}

		public static bool Contains<T>() where T : IContainerItem
		{
			return containerItems.ContainsKey(typeof(T));
		}

		public static void Remove<T>() where T : IContainerItem
		{
			var type = typeof (T);

			if (containerItems.ContainsKey(type))
				containerItems.Remove(type);
		}

		public static void Clear()
		{
			Action<IContainerItem> destroyAction = containerItem =>
			{
				if (containerItem != null)
				{
					containerItem.Dispose();
				}
			};

			// The values are copied to a list first, then each is disposed before the dictionary
			// is emptied.
			containerItems.Values.ToList().ForEach(destroyAction);

			containerItems.Clear();
		}
	}
}
