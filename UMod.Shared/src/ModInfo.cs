using System;
using System.IO;

namespace UMod.Shared
{
	/// <summary>
	/// A fundamental block of mod data containing crucial mod descriptive information, such as the content mask
	/// and versioning information. 
	/// 
	/// The readable versioning information is used to display basic mod information pre/post execution, but is not
	/// used in the core implementation.
	/// </summary>
	public sealed class ModInfo : IModInfo, IModSerialize
	{
		/// <summary>
		/// Gets or sets the formatted mod name
		/// </summary>
		public string ModName						{ get { return modName; } set { modName = value; } }

		/// <summary>
		/// Gets or sets the basic descriptive text of the mod
		/// </summary>
		public string ModDescription				{ get { return modDescription; } set { modDescription = value; } }

		/// <summary>
		/// Gets or sets the author of the mod
		/// </summary>
		public string ModAuthor						{ get { return modAuthor; } set { modAuthor = value; } }

		/// <summary>
		/// Gets or sets the mods version, in x.y.z format
		/// </summary>
		public string ModVersion					{ get { return modVersion; } set { modVersion = value; } }

		/// <summary>
		/// Gets or sets the core version used to compile the mod. May not be the same version the mod is used in.
		/// </summary>
		public string ModCoreVersion				{ get { return coreVersion; } set { coreVersion = value; } }

		/// <summary>
		/// Gest the Unity3D version used to compile the mod.
		/// </summary>
		public string ModUnityVersion				{ get { return unityVersion; } }
		
		ModIdentifier uniqueModId 	= new ModIdentifier();
		string coreVersion			= "1.0.0";
		string unityVersion			= "5.0.0";
		
		string modName 				= "";
		string modDescription 		= "";
		string modAuthor			= "";
		string modVersion			= "1.0.0";

		ModContent contentMask;

		/// <summary>
		/// Creates an instance with basic information
		/// </summary>
		public ModInfo()
		{
		}

		/// <summary>
		/// Creates an instance based on the stream of a binary reader.
		/// </summary>
		public ModInfo(BinaryReader stream)
		{
			Deserialize(stream);
		}
		
		/// <summary>
		/// Creat an instance with isolated versioning and identification information
		/// </summary>
		public ModInfo(string coreVersion, string unityVersion, ModContent contentMask, ModIdentifier identifier)
		{
			this.coreVersion			= coreVersion;
			this.unityVersion			= unityVersion;
			this.contentMask			= contentMask;
			this.uniqueModId			= identifier;
		}

		/// <summary>
		/// Gets the unique mod identifier
		/// </summary>
		public ModIdentifier GetModUniqueIdentifier()
		{
			return uniqueModId;
		}

		/// <summary>
		/// Gets the content mask of the mod
		/// </summary>
		public ModContent GetModContentMask()
		{
			return contentMask;
		}

		/// <summary>
		/// Serializes object data to the given binary writer
		/// </summary>
		public void Serialize(BinaryWriter chunk)
		{
			chunk.Write(ModFiles.umodFileIdentifier);
			// This uses the implicit conversion to the identifier's raw bytes, written with no
			// length prefix; a null identifier would throw.
			chunk.Write(uniqueModId);
			
			chunk.Write((int)contentMask);
			
			chunk.Write(coreVersion);
			chunk.Write(unityVersion);
			
			chunk.Write(modName);
			chunk.Write(modDescription);
			chunk.Write(modAuthor);
			chunk.Write(modVersion);
		}

		/// <summary>
		/// Deserializes object data to the given binary reader
		/// </summary>
		public void Deserialize(BinaryReader chunk)
		{
			// The tag is read before any other field, so a stream that is not a mod file fails
			// early with a FormatException.
			char[] checkArray 			= chunk.ReadChars(ModFiles.umodFileIdentifier.Length);
			for (int i = 0; i < checkArray.Length; i++)
			{
				if (checkArray[i] != ModFiles.umodFileIdentifier[i])
				{
					//Content existed, but the file tags did not match.
					throw new FormatException("The stream does not contain valid mod data");
				}
			}
			
			// The implicit conversion rebuilds the identifier; if the stream is short, the wrong
			// length leaves an all-zero identifier.
			uniqueModId						= chunk.ReadBytes(ModIdentifier.identifierLength);
			// The content mask is stored as a 4-byte int, and the order of the remaining strings
			// must match Serialize.
			contentMask						= (ModContent)chunk.ReadInt32();
			
			coreVersion						= chunk.ReadString();
			unityVersion					= chunk.ReadString();
			
			modName							= chunk.ReadString();
			modDescription					= chunk.ReadString();
			modAuthor						= chunk.ReadString();
			modVersion						= chunk.ReadString();
		}

		/// <summary>
		/// Converts this instance to its verbose string representation
		/// </summary>
		public override string ToString()
		{
			return string.Format("[ModFile]: UniqueID = {0}, Content = {1}, CoreVersion = {2}, ModName = {3}, ModAuthor = {4}, ModDescription = {5}, ModVersion = {6}", 
				uniqueModId, contentMask, coreVersion, modName, modAuthor, modDescription, modVersion);
		}
	}
}
