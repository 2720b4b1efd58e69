using UMod.Interface;
using UMod.Shared;
using UMod.Scripting.Magic;

namespace UMod.Scripting
{
	// Script Handler for Mod Scripts
	internal sealed class ModScriptHandler : IModScripts
	{
		// Cache handler for magic strings
		private readonly ICache<IMagic> magicCache = new Cache<IMagic>();

		/// <summary>
		/// Both member handlers share this cache, so a string parsed through one of them is reused
		/// by the others.
		/// </summary>
		public ModScriptHandler() 
		{
			// Create our member handlers
			Field	 = new ModScriptFieldHandler( magicCache );
			Property = new ModScriptPropertyHandler( magicCache );
		}

		// Access to the 'Field' handler object
		public IModScriptMembers Field { get; }

		// Access to the 'Property' handler object
		public IModScriptMembers Property { get; }
		
		// Invokes the method without returning the value
		public void Invoke( string magicString )
		{
			CacheOrLoad( magicCache, magicString ).Invoke( MagicResolveType.MethodInvoke );
		}

		// Invokes the method without returning the value
		public void Invoke( string magicString, object param )
		{
			CacheOrLoad( magicCache, magicString ).Invoke( MagicResolveType.MethodInvoke, param );
		}

		// Invokes the method without returning the value
		public void Invoke( string magicString, params object[] param )
		{
			CacheOrLoad( magicCache, magicString ).Invoke( MagicResolveType.MethodInvoke, param );
		}

		// Invokes the method and returns an object
		public object InvokeReturn( string magicString )
		{
			// MethodInvoke is forced, so AutoDetect never runs on these calls.
			return CacheOrLoad( magicCache, magicString ).Invoke( MagicResolveType.MethodInvoke );
		}

		// Invokes the method and returns an object
		public object InvokeReturn( string magicString, object param )
		{
			return CacheOrLoad( magicCache, magicString ).Invoke( MagicResolveType.MethodInvoke, param );
		}

		// Invokes the method and returns an object
		public object InvokeReturn( string magicString, params object[] param )
		{
			return CacheOrLoad( magicCache, magicString ).Invoke( MagicResolveType.MethodInvoke, param );
		}

		// Invokes the method and returns the parsed object result
		public T InvokeReturn<T>( string magicString )
		{
			object result = this.InvokeReturn( magicString );
			// A null result gives default(T), for example 0 or false. A non-null result must box
			// exactly T: a boxed int with T = long throws InvalidCastException.
			return result == null ? default(T) : (T)result;
		}

		// Invokes the method and returns the parsed object result
		public T InvokeReturn<T>( string magicString, object param )
		{
			object result = this.InvokeReturn( magicString, param );
			return result == null ? default(T) : (T)result;
		}

		// Invokes the method and returns the parsed object result
		public T InvokeReturn<T>( string magicString, params object[] param )
		{
			object result = this.InvokeReturn( magicString, param );
			return result == null ? default(T) : (T)result;
		}

		/// <summary>
		/// Entries are matched by comparing their ToString() text with the input. An entry whose
		/// text differs from its source string is never found, so that string is parsed again on
		/// each call.
		/// </summary>
		internal static IMagic CacheOrLoad( ICache<IMagic> cache, string input )
		{
			// Locate a magic with the given key
			if ( cache.HasCachedItem( i => i.ToString() == input ) )
				return cache.FindCachedItem( i => i.ToString() == input );

			// Create a new magic
			IMagic result = new MagicString( input, false );
			// Stored with a null key, so lookups can only go through predicates.
			cache.CacheItem( null, result );

			return result;
		}
	}
}
