using System;

namespace UMod.Shared
{
	/// <summary>
	/// Contains a repository or helpers and formatments for UModFile
	/// </summary>
	public static class ModFiles
	{
		/// <summary>
		/// A header token that identifies UModFiles
		/// </summary>
		public static readonly char[] umodFileIdentifier = {'U', 'M', 'O', 'D'};
		
		/// <summary>
		/// The special token in the path to replace with the mods name
		/// </summary>
		public static string modNameToken				 = "%NAME%";
		
		/// <summary>
		/// The file name that represents the .umod file in the given mod directory
		/// </summary>
		public static string modFile					 = string.Format("{0}.umod", modNameToken);
		
		/// <summary>
		/// The file name that represents the _Resources.umod file in the given mod directory
		/// </summary>
		public static string modDataFile				 = string.Format("{0}_Resources.umod", modNameToken);

		/// <summary>
		/// The file name that represents the .umod.manifest file in the given mod directory
		/// </summary>
		public static string modManifestFile			 = string.Format("{0}.umod.manifest", modNameToken);
		
		/// <summary>
		/// The file name that represents the _Resources.umod.manifest file in the given mod directory
		/// </summary>
		public static string modDataManifestFile		 = string.Format("{0}_Resources.umod.manifest", modNameToken);

		/// <summary>
		/// The file name of the master mod assembly file listing
		/// </summary>
		public static string modAssemblyFile			 = "ModAssemblies.bytes";
		
		/// <summary>
		/// Gets the formatted Mod data file format with the given mods name
		/// </summary>
		public static string GetDataFileForMod(string modName)
		{
			// Every occurrence of the token is replaced, so "Foo" gives "Foo_Resources.umod".
			return modDataFile.Replace(modNameToken, modName);
		}

		/// <summary>
		/// Gets the formatted Mod data manifest file format with the given mods name
		/// </summary>
		public static string GetDataManifestFileForMod(string modName)
		{
			// A name that itself contains the token is not substituted again, because Replace
			// makes a single pass.
			return modDataManifestFile.Replace(modNameToken, modName);
		}

		/// <summary>
		/// Gets the formatted Mod file format with the given mods name
		/// </summary>
		public static string GetFileForMod(string modName)
		{
			// For a mod named "Foo" this gives "Foo.umod".
			return modFile.Replace(modNameToken, modName);
		}

		/// <summary>
		/// Gets the formatted Mod manifest file format with the given mods name
		/// </summary>
		public static string GetManifestFileForMod(string modName)
		{
			// For a mod named "Foo" this gives "Foo.umod.manifest".
			return modManifestFile.Replace(modNameToken, modName);
		}
	}
}
