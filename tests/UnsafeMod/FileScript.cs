/*
 * Mod script whose only action is writing a text file from OnModLoaded.
 */
using UMod.Interface;

namespace UnsafeMod
{
	public class FileScript : ModScript
	{
		/// <summary>
		/// The relative path resolves against the process's current directory, and an existing file
		/// is overwritten.
		/// </summary>
		public override void OnModLoaded() { System.IO.File.WriteAllText("unsafe.txt", "mods may not write files"); }
	}
}
