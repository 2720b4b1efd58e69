using System;
using System.Reflection;

using UMod.Shared;

namespace UMod.Scripting
{
	// A type defined by a script assembly
	public sealed class ScriptType
	{
		// The assembly defining this type
		private ScriptAssembly assembly;

		// The CLR type
		private Type rawType;

		// Fields already looked up, by bind mode and name
		private readonly Cache<string, FieldInfo> fieldCache = new Cache<string, FieldInfo>();

		// The assembly defining this type
		public ScriptAssembly Assembly
		{
			get { return assembly; }
		}

		// The CLR type
		public Type RawType
		{
			get { return rawType; }
		}

		internal ScriptType( ScriptAssembly assembly, Type rawType )
		{
			this.assembly = assembly;
			this.rawType = rawType;
		}

		// Finds a field by name at any visibility. Declared looks at this type alone; Inherited also looks at
		// its base types, whose non-public fields included.
		public FieldInfo FindCachedField( string name, BindMode mode )
		{
			string key = mode + ":" + name;
			if ( fieldCache.HasCachedItem( key ) )
				return fieldCache[key];

			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			FieldInfo field = null;
			for ( Type type = rawType; type != null && field == null; type = mode == BindMode.Inherited ? type.BaseType : null )
				field = type.GetField( name, flags );

			fieldCache.CacheItem( key, field );
			return field;
		}

		public override string ToString()
		{
			return rawType.FullName;
		}
	}
}
