using UMod.Shared;
using UMod.Interface;
using UMod.Scripting.Magic;

namespace UMod.Scripting
{
	// Script Handler for Mod Properties
	internal sealed class ModScriptPropertyHandler : IModScriptMembers
	{
		// Cache handler for magic strings
		private readonly ICache<IMagic> cache;

		/// <summary>
		/// Receives the same cache that the method and field calls use.
		/// </summary>
		public ModScriptPropertyHandler( ICache<IMagic> cache )
		{
			this.cache = cache;
		}

		// Get or set the property value using the associate magic string
		public object this[string magicString]
		{
			get { return GetValue( magicString ); }
			set { SetValue( magicString, value ); }
		}

		// Invokes the magic string and obtains the active property value
		public object GetValue( string magicString )
		{
			// PropertyGet is forced, so a read never depends on argument count.
			return ModScriptHandler.CacheOrLoad( cache, magicString ).Invoke( MagicResolveType.PropertyGet );
		}

		// Invokes the magic string and obtains the active property value
		public T GetValue<T>( string magicString )
		{
			object value = GetValue( magicString );
			// Null gives default(T). A boxed value of any other type than T throws
			// InvalidCastException.
			return value == null ? default(T) : (T)value;
		}

		// Invokes the magic string and performs a property set action using the given param
		public void SetValue( string magicString, object value )
		{
			// The value is always sent as the single PropertySet argument, null included.
			ModScriptHandler.CacheOrLoad( cache, magicString ).Invoke( MagicResolveType.PropertySet, value );
		}
	}
}
