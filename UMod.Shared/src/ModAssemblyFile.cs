using System;
using System.IO;
using System.Collections.Generic;

namespace UMod.Shared
{
	/// <summary>
	/// A block of data that lists all assemblies required for a set of mod objects. The runtime will locate
	/// all assembly DLL files by the path given in the mod settings, and will force load these assemblies into
	/// the CurrentDomain. The runtime is also reponsible for placing these assemblies in the correct order.
	/// </summary>
	public sealed class ModAssemblyFile : IModSerialize
	{
		/// <summary>
		/// Gets an enumerable collection of all the required assemblies for the mod
		/// </summary>
		public IEnumerable<string> RequiredAssemblies
		{
			get { return requiredAssemblies; }
		}

		//A list of string assemblies that must be force loaded & required
		List<string> requiredAssemblies = new List<string>();

		/// <summary>
		/// Retrieves all the mod assemblies declared as required
		/// </summary>
		public ModAssemblyFile()
		{
		}

		/// <summary>
		/// Creates a mod assembly file instance from an enumarble string collection
		/// of assembly names
		/// </summary>
		public ModAssemblyFile(IEnumerable<string> assemblyNames)
		{
			requiredAssemblies.AddRange(assemblyNames);
		}

		/// <summary>
		/// Declares an assembly name as a required mod assembly
		/// </summary>
		public void AddRequired(string assemblyName)
		{
			requiredAssemblies.Add(assemblyName);
		}
		
		/// <summary>
		/// Serializes object data to the given binary writer
		/// </summary>
		public void Serialize(BinaryWriter chunk)
		{
			// The count is written as a single byte, so only counts up to 255 survive a round
			// trip.
			chunk.Write((byte)requiredAssemblies.Count);
			foreach (string assemblyName in requiredAssemblies)
				chunk.Write(assemblyName);
		}

		/// <summary>
		/// Deserializes object data to the given binary reader
		/// </summary>
		public void Deserialize(BinaryReader chunk)
		{
			// Deserialize appends to any existing list rather than replacing it.
			byte length					= chunk.ReadByte();
			for (byte i = 0; i < length; i++)
				requiredAssemblies.Add(chunk.ReadString());
		}
	}
}
