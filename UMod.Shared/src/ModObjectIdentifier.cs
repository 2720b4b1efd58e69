using System;
using UnityEngine;
using System.Collections.Generic;

namespace UMod.Shared
{
	/// <summary>
	/// An extention of the ModIdentifier system, which generates ModObjectIdentifiers that are typically
	/// assigned to instantiated objects. This structure has a standard 8-byte format.
	/// </summary>
	[Serializable]
	public sealed class ModObjectIdentifier : ModIdentifier
	{
		/// <summary>
		/// Gets the object hash portion of the identifier, which should be unique between assets,
		/// but is not guarenteed to be unique between instances.
		/// </summary>
		public long Hash					{ get { return BitConverter.ToInt64(identifier, 0); } }

		//A list of persistant hashes used to determine whether an identifier should be regenerated or not
		static List<long> usedHashes = new List<long>();

		/// <summary>
		/// Create a basic identifier instance
		/// </summary>
		public ModObjectIdentifier()
		{
		}

		/// <summary>
		/// Create the object identifier from the given byte array
		/// </summary>
		public ModObjectIdentifier(byte[] identifier) : base(identifier) 
		{
		}

		/// <summary>
		/// Creates the object identifier from the given string
		/// </summary>
		public ModObjectIdentifier(string friendlyIdentifier) : base(friendlyIdentifier)
		{
		}

		/// <summary>
		/// Generates a 'randomly unique' identifier designated for instantiated object's
		/// ModObjectIdentity
		/// </summary>
		public static ModObjectIdentifier GenerateUnique()
		{
			// Each half lies in 0..int.MaxValue-1; the high half is shifted into the upper 32 bits,
			// so the result is a non-negative 63-bit value.
			long hash = -1;
			do 
			{
				//These are 'positive 32-bit ints'
				int hashMSB				= UnityEngine.Random.Range(0, int.MaxValue);
				int hashLSB				= UnityEngine.Random.Range(0, int.MaxValue);
				hash					= ((long)hashMSB << 32) | (uint)hashLSB;
				
				// The do-while retries until the hash has not been handed out during this process;
				// usedHashes is static and never cleared.
				if (!usedHashes.Contains(hash))
					break;
					
			}
			while (usedHashes.Contains(hash));
			
			//Pinky promise that this is unique!
			usedHashes.Add(hash);
			
			// The 8 bytes from GetBytes match identifierLength, so the base constructor accepts
			// them.
			return new ModObjectIdentifier(BitConverter.GetBytes(hash));
		}
	}
}
