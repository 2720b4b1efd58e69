/*
 * Calls Action and Func delegates only when they are not null, so raising an event with no
 * subscribers does nothing instead of throwing. The Func overloads return default(TR) when the
 * delegate is null, and the HasListener overloads report whether a delegate is assigned.
 */
using System;

namespace UMod.Shared 
{	
	/// <summary>
	/// A static class that invokes certain System.Action and System.Func types safely
	/// </summary>
	public static class ModEvent
	{
		public static void Invoke(Action method)
		{
			if (method != null)
				method();
		}
		
		public static void Invoke<T>(Action<T> method, T value)
		{
			if (method != null)
				method(value);
		}

		public static void Invoke<T, TJ>(Action<T, TJ> method, T arg0, TJ arg1)
		{
			if (method != null)
				method(arg0, arg1);
		}
		
		/// <summary>
		/// For a multicast Func, every subscriber runs, but only the last one's return value is
		/// returned.
		/// </summary>
		public static TR Invoke<TR>(Func<TR> method)
		{
			if (method != null)
				return method();
			
			// A null Func<int> gives 0, so callers cannot tell a missing delegate from one that
			// returned the default.
			return default(TR);
		}
		
		public static TR Invoke<TR, T>(Func<T,TR> method, T value)
		{
			if (method != null)
				return method(value);
			
			return default(TR);
		}

		public static TR Invoke<TR, T, TJ>(Func<T, TJ, TR> method, T arg0, TJ arg1)
		{
			if (method != null)
				return method(arg0, arg1);

			return default(TR);
		}
		
		public static bool HasListener(Action method)
		{
			return method != null;
		}
		
		public static bool HasListener<T>(Action<T> method)
		{
			return method != null;
		}

		public static bool HasListener<T, TJ>(Action<T, TJ> method)
		{
			return method != null;
		}

		public static bool HasListener<TR>(Func<TR> method)
		{
			return method != null;
		}
		
		public static bool HasListener<TR, T>(Func<T, TR> method)
		{
			return method != null;
		}

		public static bool HasListener<TR, T, TJ>(Func<T, TJ, TR> method)
		{
			return method != null;
		}
	}
}
