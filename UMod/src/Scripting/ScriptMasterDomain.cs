using System;
using System.Collections.Generic;
using System.Reflection;

using UMod.Shared;
using UMod.Interface;
using UMod.Interface.Link;

namespace UMod.Scripting
{
	// Internal master management class for the interface objects and domain link objects. Core 'ModScript' handler
	internal static class ScriptMasterDomain
	{
		// Active domain instances
		private static Dictionary<ModIdentity, ScriptDomain> domains = new Dictionary<ModIdentity, ScriptDomain>();

		// Links mod objects to their scripts, and lets the runtime find loaded script assemblies by name
		static ScriptMasterDomain()
		{
			TypeReference.onLinkRequest = OnLinkRequest;
			AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
		}

		// Resolves an assembly name to an assembly that a script domain has loaded
		private static Assembly OnAssemblyResolve( object sender, ResolveEventArgs args )
		{
			string name = new AssemblyName( args.Name ).Name;
			foreach ( ScriptDomain domain in domains.Values )
				foreach ( ScriptAssembly assembly in domain.Assemblies )
					if ( assembly.RawAssembly.GetName().Name == name )
						return assembly.RawAssembly;

			return null;
		}

		// All currently active domains
		public static IEnumerable<ScriptDomain> AllDomains
		{
			// A live view of the dictionary, so enumerating it while a domain is created or
			// destroyed throws InvalidOperationException.
			get { return domains.Values; }
		}

		// Create a new domain for the given identity
		public static ScriptDomain CreateDomain( ModContext context )
		{
			// First check to see if this mod already has a domain
			ModIdentity identity = context.Identity;

			// Check if it is already loaded
			if ( IsDomainLoaded( identity ) )
				return FindDomain( identity );	// Check for an already loaded domain and skip this stuff

			// Create the domain
			ScriptDomain domain = new ScriptDomain( context );
			// The IsDomainLoaded check above returns the existing domain first, so one identity
			// gets only one domain through this method.
			domains.Add( identity, domain );

			return domain;
		}

		// Destroys the domain for the associated identity
		public static void DestroyDomain( ModIdentity identity )
		{
			// Kill runs before Remove, so the old execution context is released before the
			// identity can get a new domain.
			if ( IsDomainLoaded( identity ) )
			{
				ScriptDomain domain = FindDomain( identity );
				domain.Kill();

				domains.Remove( identity );
			}
		}

		// Locates/refers a script domain for the given identity
		public static ScriptDomain FindDomain( ModIdentity identity )
		{
			// Matches with the == operator on ModIdentity rather than a dictionary key lookup.
			foreach ( KeyValuePair<ModIdentity,ScriptDomain> kv in domains )
			{
				if ( kv.Key == identity )
					return kv.Value;
			}

			return null;
		}

		// Checks to see whether a domain is available for the given identity
		public static bool IsDomainLoaded( ModIdentity identity )
		{
			foreach ( KeyValuePair<ModIdentity,ScriptDomain> kv in domains )
			{
				if ( kv.Key == identity )
					return true;
			}

			return false;
		}

		// Invoked whenever a new interface link object is requested on this ModIdentity
		private static object OnLinkRequest( ModIdentity identity, TypeReference reference )
		{
			// Every failure is logged and returns null instead of throwing. Unity types skip the
			// domain's assemblies and are created with their parameterless constructor.
			if ( identity == null )
			{
				Log.Warning( typeof(ScriptMasterDomain), "Mod object '", reference.ScriptName, "' cannot be linked as it is not associated with a mod" );
				return null;
			}

			ScriptDomain domain = FindDomain( identity );
			if ( domain == null )
			{
				Log.Warning( typeof(ScriptMasterDomain), "Mod object '", reference.ScriptName, "' references a mod that is not loaded" );
				return null;
			}

			// Check if this is a Unity type, if so create an instance within mono's core
			if ( reference.IsUnityType )
				return Activator.CreateInstance( reference.ReferenceType );

			// Check if the type string is resolvable
			if ( Type.GetType( reference.TypeString ) == null )
			{
				Log.Error( typeof(ScriptMasterDomain), "Failed to locate linked type (", reference.TypeString, ")" );
				return null;
			}

			// Locate the script assembly
			ScriptAssembly scriptAssembly = null;
			// The break leaves only the inner type loop, so the outer loop keeps scanning. If no
			// assembly declares the type, scriptAssembly stays null.
			foreach ( ScriptAssembly assembly in domain.Assemblies )
			{
				foreach ( ScriptType type in assembly.FindAllTypes() )
				{
					if ( type.RawType == reference.ReferenceType )
					{
						scriptAssembly = assembly;
						break;
					}
				}
			}

			// Find the type, then create an instance of it along with our shim class
			ScriptType scriptType = new ScriptType( scriptAssembly, reference.ReferenceType );
			// The caller gets the proxy's underlying instance, not the ScriptProxy itself.
			ScriptProxy instance = domain.ExecutionContext.ActivateType( scriptType, reference.Target );

			if ( instance == null )
			{
				Log.Warning( typeof(ScriptMasterDomain), "Failed to link mod type '", reference.ScriptName, "'" );
				return null;
			}

			// Get the ScriptProxy's underlying instance
			return instance.Instance;
		}
	}
}
