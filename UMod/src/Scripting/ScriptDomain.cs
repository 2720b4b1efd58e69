using System;
using System.IO;
using System.Reflection;
using System.Security;

using UnityEngine;

using UMod.Shared;
using UMod.Settings;
using UMod.Scripting.Runtime;
using UMod.Scripting.Security;

namespace UMod.Scripting
{
	// Sandbox for running C# assemblies in a safe environment
	public class ScriptDomain
	{
		// Runtime instance of the created domain
		private static ScriptDomain domain;

		// Underlying working AppDomain instance
		private AppDomain sandbox;

		// Assembly checker
		private AssemblyChecker checker;

		// Assemblies contained within this domain, ordered by their load order
		private ScriptAssembly[] assemblies = new ScriptAssembly[0];

		// Execution context for own script assemblies
		private ScriptExecutionContext executionContext;

		/// <summary>
		/// Holds the most recently constructed domain, since every constructor overwrites it. With
		/// several mods loaded it refers to the last one created.
		/// </summary>
		internal static ScriptDomain Active
		{
			get { return domain; }
		}

		// Assemblies contained within this domain, ordered by their load order
		public ScriptAssembly[] Assemblies
		{
			get { return assemblies; }
		}

		// Execution context for own script assemblies
		public ScriptExecutionContext ExecutionContext
		{
			get { return executionContext; }
		}

		/// <summary>
		/// The sandbox is the current AppDomain, so mod assemblies load next to the game's own
		/// code.
		/// </summary>
		internal ScriptDomain( ModContext context )
		{
			// Setup the domain
			domain = this;
			sandbox = AppDomain.CurrentDomain;
			checker = new AssemblyChecker();
			executionContext = new ScriptExecutionContext( context );
		}

		// Loads an assembly from the Unity project
		public ScriptAssembly LoadAssemblyFromResources( string resourcePath )
		{
			// Open asset
			TextAsset resource = Resources.Load<TextAsset>( resourcePath );
			// Resources.Load gives null for a missing asset or one that is not a TextAsset. The
			// DLL must be stored as a binary TextAsset.
			if ( resource == null )
				throw new DllNotFoundException( string.Format( "Failed to load dll from resources path '{0}'", resourcePath ) );

			// Pass content
			return LoadAssembly( resource.bytes );
		}

		// Loads an assembly into the Application Domain without any symbols
		public ScriptAssembly LoadAssembly( string fullPath )
		{
			if ( !File.Exists( fullPath ) )
				throw new DllNotFoundException( string.Format( "Failed to load dll at '{0}'", fullPath ) );

			// The file is read into memory and loaded from bytes, so it passes the same byte-level
			// security check as the other byte loads.
			return LoadAssembly( File.ReadAllBytes( fullPath ) );
		}

		// Loads an assembly based on the given assembly name reference
		public ScriptAssembly LoadAssembly( AssemblyName name )
		{
			// The check reads the file at the name's CodeBase before Load, so a rejected or
			// unreadable assembly never enters the domain.
			this.CheckDisposed();

			// Check security
			if ( ModSettings<UModSettings>.Active.security.performSecurityChecks )
				this.SecurityCheckAssembly( name, true );

			// Attempt to load the assembly
			Assembly assembly = sandbox.Load( name );
			ScriptAssembly scriptAssembly = new ScriptAssembly( this, assembly );
			this.AddAssembly( scriptAssembly );

			return scriptAssembly;
		}

		// Loads an assembly into the Application Domain without any symbols
		public ScriptAssembly LoadAssembly( byte[] data )
		{
			// The check throws SecurityException before Load, so a rejected assembly is never
			// loaded or added to the list.
			this.CheckDisposed();

			// Check security
			if ( ModSettings<UModSettings>.Active.security.performSecurityChecks )
				this.SecurityCheckAssembly( data, true );

			// Attempt to load this assembly
			Assembly assembly = sandbox.Load( data );
			// Appended last, which keeps Assemblies in load order.
			ScriptAssembly scriptAssembly = new ScriptAssembly( this, assembly );
			this.AddAssembly( scriptAssembly );

			return scriptAssembly;
		}

		// Loads an assembly and associated debugging symbols into AppDomain
		public ScriptAssembly LoadAssemblyWithSymbols( byte[] data, byte[] mdbSymbols )
		{
			// As with the plain byte load, the check must come before Load so a rejected assembly
			// never enters the domain.
			this.CheckDisposed();

			// Check security
			if ( ModSettings<UModSettings>.Active.security.performSecurityChecks )
				this.SecurityCheckAssembly( data, true );

			// Attempt to load this assembly
			Assembly assembly = sandbox.Load( data, mdbSymbols );
			ScriptAssembly scriptAssembly = new ScriptAssembly( this, assembly );
			this.AddAssembly( scriptAssembly );

			return scriptAssembly;
		}

		// Safely loads an assembly from the file system without any symbols
		public bool TryLoadAssembly( string fullPath, out ScriptAssembly result )
		{
			// Every failure gives false with a null result. Only SecurityException is logged, and
			// other failures such as a missing file or a bad image are swallowed.
			try
			{
				result = this.LoadAssembly( fullPath );
				return true;
			}
			catch ( SecurityException se )
			{
				// Log security exceptions
				Debug.LogException( se );
			}
			catch ( Exception )
			{
			}

			// An out parameter must be assigned on every path, including after a caught exception.
			result = null;
			return false;
		}

		// Safely loads an assembly based on the given assembly name reference
		public bool TryLoadAssembly( AssemblyName name, out ScriptAssembly result )
		{
			try
			{
				result = this.LoadAssembly( name );
				return true;
			}
			catch ( SecurityException se )
			{
				// Log security exceptions
				Debug.LogException( se );
			}
			catch ( Exception )
			{
			}

			result = null;
			return false;
		}

		// Safely loads an assembly file into the Application Domain without any symbols
		public bool TryLoadAssembly( byte[] data, out ScriptAssembly result )
		{
			try
			{
				result = this.LoadAssembly( data );
				return true;
			}
			catch ( SecurityException se )
			{
				// Log security exceptions
				Debug.LogException( se );
			}
			catch ( Exception )
			{
			}

			result = null;
			return false;
		}

		// Safely loads an assembly file and associated debugging symbols into AppDomain
		public bool TryLoadAssemblyWithSymbols( byte[] data, byte[] mdbSymbols, out ScriptAssembly result )
		{
			try
			{
				result = this.LoadAssemblyWithSymbols( data, mdbSymbols );
				return true;
			}
			catch ( SecurityException se )
			{
				// Log security exceptions
				Debug.LogException( se );
			}
			catch ( Exception )
			{
			}

			result = null;
			return false;
		}

		// Loads and activates an assembly from the Unity project
		public ScriptAssembly LoadAndActivateAssemblyFromResources( string resourcePath )
		{
			// Load failures propagate as exceptions, and activation happens only after the
			// assembly is already in the list.
			ScriptAssembly assembly = this.LoadAssemblyFromResources( resourcePath );
			if ( assembly == null )
				return null;

			// Activate the assembly
			executionContext.ActivateAssembly( assembly );
			return assembly;
		}

		// Loads and activates an assembly into the Application Domain without any symbols
		public ScriptAssembly LoadAndActivateAssembly( string fullpath )
		{
			ScriptAssembly assembly = this.LoadAssembly( fullpath );
			if ( assembly == null )
				return null;

			// Activate the assembly
			executionContext.ActivateAssembly( assembly );
			return assembly;
		}

		// Loads and activates an assembly based on the given assembly name reference
		public ScriptAssembly LoadAndActivateAssembly( AssemblyName name )
		{
			ScriptAssembly assembly = this.LoadAssembly( name );
			if ( assembly == null )
				return null;

			// Activate the assembly
			executionContext.ActivateAssembly( assembly );
			return assembly;
		}

		// Load and activate an assembly file into the Application Domain without any symbols
		public ScriptAssembly LoadAndActivateAssembly( byte[] bytes )
		{
			ScriptAssembly assembly = this.LoadAssembly( bytes );
			if ( assembly == null )
				return null;

			// Activate the assembly
			executionContext.ActivateAssembly( assembly );
			return assembly;
		}

		// Safely loads an assembly from the file system without any symbols
		public bool TryLoadAndActivateAssembly( string fullpath, out ScriptAssembly assembly )
		{
			// Attempt load
			if ( !this.TryLoadAssembly( fullpath, out assembly ) )
				return false;

			// Activate the assembly
			executionContext.ActivateAssembly( assembly );
			return true;
		}

		// Safely loads the referenced assembly
		public bool TryLoadAndActivateAssembly( AssemblyName name, out ScriptAssembly assembly )
		{
			// Attempt load
			if ( !this.TryLoadAssembly( name, out assembly ) )
				return false;

			// Activate the assembly
			executionContext.ActivateAssembly( assembly );
			return true;
		}

		// Safely loads an assembly file into the Application Domain without any symbols
		public bool TryLoadAndActivateAssembly( byte[] bytes, out ScriptAssembly assembly )
		{
			// Attempt load
			if ( !this.TryLoadAssembly( bytes, out assembly ) )
				return false;

			// Activate the assembly
			executionContext.ActivateAssembly( assembly );
			return true;
		}

		// Perform a security check on an assembly from the given file path
		public bool SecurityCheckAssembly( string fullpath, bool throwOnError = false )
		{
			// Any exception counts as a failed check, including a read error or the checker itself
			// throwing. Only the first checker error becomes the exception message.
			try
			{
				byte[] assemblyData = File.ReadAllBytes( fullpath );
				checker.SecurityCheckAssembly( assemblyData );

				// Check for errors
				if ( checker.HasErrors )
					throw new SecurityException( checker.Errors[0].ToString() );
			}
			catch ( Exception )
			{
				if ( throwOnError )
					throw;

				return false;
			}

			return true;
		}

		// Perform a security check on an assembly from the given assembly name reference
		public bool SecurityCheckAssembly( AssemblyName name, bool throwOnError = false )
		{
			try
			{
				// This needs CodeBase to be readable by File.ReadAllBytes; if it is not, the read
				// throws and the check reports failure.
				byte[] assemblyData = File.ReadAllBytes( name.CodeBase );
				checker.SecurityCheckAssembly( assemblyData );

				// Check for errors
				if ( checker.HasErrors )
					throw new SecurityException( checker.Errors[0].ToString() );
			}
			catch ( Exception )
			{
				if ( throwOnError )
					throw;

				return false;
			}

			return true;
		}

		// Perform a security check on an assembly from the given data buffer
		public bool SecurityCheckAssembly( byte[] assemblyData, bool throwOnError = false )
		{
			try
			{
				// Null data is treated as a failed check instead of being passed to the checker.
				if ( assemblyData == null )
					throw new ArgumentNullException( "assemblyData" );

				checker.SecurityCheckAssembly( assemblyData );

				// Check for errors
				if ( checker.HasErrors )
					throw new SecurityException( checker.Errors[0].ToString() );
			}
			catch ( Exception ex )
			{
				// With throwOnError, the caller receives the exception, normally the
				// SecurityException carrying the first checker error.
				if ( throwOnError )
					throw ex;

				return false;
			}

			return true;
		}

		// Kills the sandbox entirely
		public void Kill()
		{
			// The array is replaced, not cleared, so a caller still holding the old Assemblies
			// array keeps its entries. The assemblies stay loaded because .NET cannot unload a
			// single assembly from an AppDomain.
			assemblies = new ScriptAssembly[0];

			// Release the execution context
			executionContext.Kill();
		}

		// Throws an exception if this domain has already been disposed
		private void CheckDisposed()
		{
			// Guards every load; a null sandbox marks the domain as disposed.
			if ( sandbox == null )
				throw new ObjectDisposedException( "The 'ScriptDomain' has already been disposed" );
		}

		// Moves the given assembly onto the stack of assemblies
		private void AddAssembly( ScriptAssembly assembly )
		{
			// Add the assembly
			Array.Resize( ref assemblies, assemblies.Length + 1 );
			// The array grows by one on every add. With three assemblies it is resized to four,
			// and the new one goes at index 3.
			assemblies[assemblies.Length - 1] = assembly;
		}
	}
}
