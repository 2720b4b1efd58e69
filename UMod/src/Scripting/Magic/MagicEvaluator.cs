using System.Collections.Generic;
using System.Reflection;

using UMod.Scripting.Magic.Resolve;

namespace UMod.Scripting.Magic
{
	// Handles decoding magic strings and invoking the callbacks as needed
	internal static class MagicEvaluator
	{
		// Locatable assembly level member types
		private static readonly Dictionary<MemberTypes, IMemberResolve> resolveHandlers;

		/// <summary>
		/// The linked member is looked up with the same arguments, then handed to the handler
		/// together with the linked instance.
		/// </summary>
		public static object Evaluate( MagicLink link, MagicResolveType type, params object[] arguments )
		{
			// Only fields, properties and methods have a handler; any other member type returns
			// null instead of throwing.
			IMemberResolve handler = locateHandler( link.LinkedType );
			if ( handler == null )
			{
				// no handling capability for ths member type.
				return null;
			}

			// Detection runs only after a handler was found, so it only ever sees a field,
			// property or method.
			if ( type == MagicResolveType.AutoDetect )
				type = DetectResolveType( link.LinkedType, arguments );

			return handler.ResolveMember( type, link.LinkedMember( arguments ), link.LinkedInstance, arguments );
		}

		/// <summary>
		/// A linear scan over the three entries; a missing type gives null rather than the
		/// KeyNotFoundException an indexer would throw.
		/// </summary>
		private static IMemberResolve locateHandler( MemberTypes type )
		{
			foreach ( KeyValuePair<MemberTypes, IMemberResolve> handler in resolveHandlers )
				if ( handler.Key == type )
					return handler.Value;
			return null;
		}

		/// <summary>
		/// A null or empty argument list means a read, and any argument means a write. A field with
		/// arguments { 5 } becomes FieldSet, and with none it becomes FieldGet.
		/// </summary>
		private static MagicResolveType DetectResolveType( MemberTypes memberType, params object[] args )
		{
			switch ( memberType )
			{
				case MemberTypes.Field:
					// NOTE: There is no real way to tell a field get from a field set,
					// besides by checking the number of arguments
					if ( args == null || args.Length == 0 )
						return MagicResolveType.FieldGet;
					
					return MagicResolveType.FieldSet;

				case MemberTypes.Property:
					// NOTE: Same here, there is no real way to tell a property get from a property set,
					// besides by checking the number of arguments
					if ( args == null || args.Length == 0 )
						return MagicResolveType.PropertyGet;

					return MagicResolveType.PropertySet;

				case MemberTypes.Method:
					// NOTE: Methods are always method calls, simplest one of them all
					return MagicResolveType.MethodInvoke;
			}

			// Unreached from Evaluate, which has already returned for any member type without a
			// handler.
			return MagicResolveType.AutoDetect;
		}

		/// <summary>
		/// Filled once, before the first Evaluate, and never changed afterwards.
		/// </summary>
		static MagicEvaluator()
		{
			resolveHandlers = new Dictionary<MemberTypes, IMemberResolve> {
				{ MemberTypes.Field,	new FieldResolver() },
				{ MemberTypes.Property,	new PropertyResolve() },
				{ MemberTypes.Method,	new MethodResolve() }
			};
		}
	}
}
