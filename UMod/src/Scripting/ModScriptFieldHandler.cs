using UMod.Shared;
using UMod.Interface;
using UMod.Scripting.Magic;

namespace UMod.Scripting
{
	// Script Handler for Mod Fields
	internal sealed class ModScriptFieldHandler : IModScriptMembers
	{
		// Cache handler for magic strings
		private readonly ICache<IMagic> cache;

		/// <summary>
		/// The cache is owned and shared by ModScriptHandler, not created here.
		/// </summary>
		public ModScriptFieldHandler( ICache<IMagic> cache )
		{
			this.cache = cache;
		}

		// Get or set the field value using the associate magic string
		public object this[string magicString]
		{
			get { return GetValue( magicString ); }
			set { SetValue( magicString, value ); }
		}

		// Invokes the magic string and obtains the active field value
		public object GetValue( string magicString )
		{
			// FieldGet is forced whatever the string links to, so no argument-count detection
			// runs.
			return ModScriptHandler.CacheOrLoad( cache, magicString ).Invoke( MagicResolveType.FieldGet );
		}

		// Invokes the magic string and obtains the active field value
		public T GetValue<T>( string magicString )
		{
			object value = this.GetValue( magicString );
			// Null gives default(T). Otherwise the boxed value must be exactly T, or the cast
			// throws InvalidCastException.
			return value == null ? default(T) : (T)value;
		}

		// Invokes the magic string and performs a field set action using the given param
		public void SetValue( string magicString, object value )
		{
			// The value is always passed as the single FieldSet argument, even when it is null.
			ModScriptHandler.CacheOrLoad( cache, magicString ).Invoke( MagicResolveType.FieldSet, value );
		}
	}
}
