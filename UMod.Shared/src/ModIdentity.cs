using System;

namespace UMod.Shared
{
	/// <summary>
	/// PROTOBUF NOTE: MODIDENTITY IS ALREADY SERIALIZABLE
	/// A structure that holds identification information about a set of mod data, or in other words
	/// the mod itself, its name, version and client-specific identifier. Identities are singleton, so in the case
	/// of a single-player game, the core does not care about the host or publisher mod and instead uses the
	/// master identity instance.
	/// </summary>
	[Serializable]
	public sealed class ModIdentity : IEquatable<ModIdentity>
	{
		/// <summary>
		/// The shared singleton instance of the ModIdentity used by default across all UMod.Shared dependant assemblies.
		/// UMod Hosts are reccommended to have only one active identity instance that should be created once the
		/// core library does is setup, or created on demand.
		/// </summary>
		public static ModIdentity MasterIdentity 	{ get { return masterIdentity; } }

		/// <summary>
		/// The human friendly string name of the mod, can be used in menus
		/// </summary>
		public string ModName						{ get { return modName; } set { modName = value; } }
		
		/// <summary>
		/// The human readable version of the mod, such as x.y.z
		/// </summary>
		public string ModVersion					{ get { return modVersion; } set { modVersion = value; } }
		
		/// <summary>
		/// The unique mod identifier, provided by the host and typically does not match assets created
		/// for the mod.
		/// </summary>
		public ModIdentifier ModIdentifier			{ get { return modIdentifier; } set { modIdentifier = value; } }
		
		[UnityEngine.SerializeField]
		string modName						= "Undefined";
		
		[UnityEngine.SerializeField]
		string modVersion					= "Undefined";
		
		[UnityEngine.SerializeField]
		ModIdentifier modIdentifier			= new ModIdentifier();
		
		//The master instance
		static ModIdentity masterIdentity 	= new ModIdentity();

		/// <summary>
		/// Create a basic mod identity
		/// </summary>
		public ModIdentity()
		{
		}

		/// <summary>
		/// Create a mod identity from the given data
		/// </summary>
		public ModIdentity(string name, string version, ModIdentifier identifier)
		{
			modName			= name;
			modVersion		= version;
			modIdentifier	= identifier;
		}

		/// <summary>
		/// Create the master identity. The master identity is a singleton and once created, cannot be recreated.
		/// </summary>
		public static void CreateMasterIdentity(string modName, string modVersion, ModIdentifier identifier)
		{
			// The fields are overwritten on each call rather than guarded, so calling this again
			// replaces the master identity's values.
			masterIdentity.ModName			= modName;
			masterIdentity.ModVersion		= modVersion;
			masterIdentity.ModIdentifier 	= identifier;
		}

		/// <summary>
		/// Determines whether this identity is the same as another
		/// </summary>
		public bool Equals(ModIdentity other)
		{
			//Name, version or identifier was different.
			if (modName != other.modName || modVersion != other.modVersion || modIdentifier != other.modIdentifier)
				return false;
			
			return true;
		}
		
		/// <summary>
		/// Determines whether this identity equals another object
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			
			ModIdentity id = obj as ModIdentity;
			if (id == null)
				return false;
			
			return Equals(id);
		}

		/// <summary>
		/// Gets a semi-unique hash of this identity
		/// </summary>
		public override int GetHashCode()
		{
			//Kind of poor hash..
			return modName.GetHashCode() + modVersion.GetHashCode() + modIdentifier.GetHashCode();
		}
		
		/// <summary>
		/// ModIdentity equality operator
		/// </summary>
		public static bool operator ==(ModIdentity a, ModIdentity b)
		{
			//They are both null
			if ((object)a == null && (object)b == null)
				return true;
			
			//One of them are null
			if ((object)a == null || (object)b == null)
				return false;
			
			//They are both valid, compare
			return a.Equals(b);
		}

		/// <summary>
		/// ModIdentity not equal operator
		/// </summary>
		public static bool operator !=(ModIdentity a, ModIdentity b)
		{
			return !(a == b);
		}

		/// <summary>
		/// Converts this identity to its human-readable format
		/// </summary>
		public override string ToString()
		{
			// A null identifier is formatted as an empty string by string.Format.
			return string.Format("Mod = {0}, Version = {1}, Code = {2}", modName, modVersion, modIdentifier);
		}
	}
}
