using System;
using System.Reflection;

namespace UMod.Scripting
{
	// An assembly loaded into a script domain
	public sealed class ScriptAssembly
	{
		// The domain that loaded this assembly
		private ScriptDomain domain;

		// The loaded CLR assembly
		private Assembly assembly;

		// The types of the assembly, found on first use
		private ScriptType[] types;

		// The domain that loaded this assembly
		public ScriptDomain Domain
		{
			get { return domain; }
		}

		// The loaded CLR assembly
		public Assembly RawAssembly
		{
			get { return assembly; }
		}

		internal ScriptAssembly( ScriptDomain domain, Assembly assembly )
		{
			this.domain = domain;
			this.assembly = assembly;
		}

		// Finds every type the assembly defines
		public ScriptType[] FindAllTypes()
		{
			if ( types == null )
			{
				Type[] rawTypes = assembly.GetTypes();
				types = new ScriptType[rawTypes.Length];
				for ( int i = 0; i < rawTypes.Length; i++ )
					types[i] = new ScriptType( this, rawTypes[i] );
			}

			return types;
		}
	}
}
