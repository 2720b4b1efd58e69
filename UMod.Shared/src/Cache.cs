using System;
using System.Collections.Generic;

namespace UMod.Shared
{
	////<summary>
	// A generic cache class that caches data against a predicate
	// Typically used whilst searching value types that resolve to a reference type
	// For Example:
	// 		ModNetworkFrame frame = manager.OutFrames.FindCachedItem((f) => f.IsDataFrame && f.SenderIndex == sender);
	//		manager.OutFrames.CacheItem((f) => f.IsDataFrame && f.SenderIndex == sender, value);
	//		
	public sealed class Cache<T> : ICache<Predicate<T>, T>, ICache<T> where T : class
	{
		private List<T> cachedItems 		= new List<T>();
		public T this[Predicate<T> expression]
		{
			get 
			{ 
				return FindCachedItem(expression); 
			}
		}
		
		public bool HasCachedItem(Predicate<T> expression)
		{
			// A cached item that the predicate matches counts as present, so a stored null item
			// would never be found.
			return cachedItems.Find(expression) != null;
		}
		
		public T FindCachedItem(Predicate<T> expression)
		{
			return cachedItems.Find(expression);
		}
		
		/// <summary>
		/// With a predicate, the item is skipped if any cached item already matches it, even when
		/// the new item differs.
		/// </summary>
		public void CacheItem(Predicate<T> expression, T item)
		{
			// Without a predicate, duplicates are detected by the item's own equality instead.
			if (expression == null)
			{
				if (cachedItems.Contains(item))
					return;
			}
			else if (HasCachedItem(expression))
				return;
			
			cachedItems.Add(item);
		}
		
		public void ClearCache()
		{
			cachedItems.Clear();
		}
	}

	/// <summary>
	/// A generic cache class that caches items against a key
	/// For example:
	/// 	Cache<Predicate<byte>, NetworkFrame> incomingFrames
	/// 	Cache<T>
	/// </summary>
	public sealed class Cache<TKey, T> : ICache<TKey, T> where T : class
	{
		private Dictionary<TKey, T> cachedItems 		= new Dictionary<TKey, T>();
		public T this[TKey key]
		{
			get 
			{ 
				return FindCachedItem(key); 
			}
		}
		
		public bool HasCachedItem(TKey key)
		{
			return cachedItems.ContainsKey(key);
		}
		
		public T FindCachedItem(TKey key)
		{
			if (HasCachedItem(key))
				return cachedItems[key];
			
			return null;
		}
		
		public void CacheItem(TKey key, T item)
		{
			// Unlike the predicate cache, an existing key is overwritten with the new item rather
			// than kept.
			if (HasCachedItem(key))
				cachedItems[key] = item;
			else
				cachedItems.Add(key, item);
		}
		
		public void ClearCache()
		{
			cachedItems.Clear();
		}
	}
}
