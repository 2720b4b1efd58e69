using System;
using System.Linq;
using System.Collections.Generic;

namespace UMod.Shared
{
	/// <summary>
	/// Utility class for reading and writing array data safely
	/// </summary>
	public static class ArrayUtility
	{
		/// <summary>
		/// Adds a new element to the end of the input array
		/// </summary>
		public static void Add<T>(ref T[] array, T item)
		{
			// Each call allocates a new array and copies every element, so adding n items one at a
			// time costs O(n²) copies.
			Array.Resize(ref array, array.Length + 1);
			array[array.Length - 1] = item;
		}

		/// <summary>
		/// Appends the elements at the end of the input array
		/// </summary>
		public static void AddRange<T>(ref T[] array, T[] items)
		{
			int count = items.Length;
			int offset = array.Length;

			// Resizing first keeps the old elements at their indices, so the new items are written
			// from the old length onward.
			Array.Resize(ref array, array.Length + count);

			for (int i = 0; i < count; i++)
				array[i + offset] = items[i];
		}

		/// <summary>
		/// Removes the specified element from the input array
		/// </summary>
		public static void Remove<T>(ref T[] array, T item)
		{
			List<T> list = new List<T>(array);

			// Only the first matching element is removed; later duplicates stay in the array.
			if (list.Contains(item))
				list.Remove(item);

			array = list.ToArray();
		}

		/// <summary>
		/// Removes an element at the specified index from the input array
		/// </summary>
		public static void RemoveAt<T>(ref T[] array, int index)
		{
			List<T> list = new List<T>(array);

			// An index outside 0..Length-1 throws ArgumentOutOfRangeException from the list.
			list.RemoveAt(index);

			array = list.ToArray();
		}

		/// <summary>
		/// Determines whether an element exist within the array
		/// </summary>
		/// <returns><c>true</c>, if array contains the element, <c>false</c> otherwise.</returns>
		public static bool Contains<T>(ref T[] array, T item)
		{
			return new List<T>(array).Contains(item);
		}

		/// <summary>
		/// Clears the array
		/// </summary>
		public static void Clear<T>(ref T[] array)
		{
			// Clearing before resizing releases references held by the old array, which may still
			// be shared with other callers.
			Array.Clear(array, 0, array.Length);

			Array.Resize(ref array, 0);
		}
	}
}
