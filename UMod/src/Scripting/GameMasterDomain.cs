using UnityEngine;

namespace UMod.Scripting
{
	// The game's side of scripting: the live scripts that mods may reach by text key
	internal static class GameMasterDomain
	{
		// Finds every live script instance in the scene
		public static MonoBehaviour[] FindAllScriptInstances()
		{
			return Object.FindObjectsOfType<MonoBehaviour>();
		}
	}
}
