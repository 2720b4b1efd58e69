using System;

namespace UMod.Shared
{
	/// <summary>
	/// A cache of items found by a key
	/// </summary>
	public interface ICache<TKey, T>
	{
		T this[TKey key] { get; }

		bool HasCachedItem(TKey key);

		T FindCachedItem(TKey key);

		void CacheItem(TKey key, T item);

		void ClearCache();
	}

	/// <summary>
	/// A cache of items found by a predicate
	/// </summary>
	public interface ICache<T> : ICache<Predicate<T>, T>
	{
	}
}
