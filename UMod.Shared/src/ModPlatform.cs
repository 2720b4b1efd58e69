using UnityEngine;

namespace UMod.Shared
{
	/// <summary>
	/// Provides API to detect platform specific feature targetting
	/// </summary>
	public static class ModPlatform
	{
		/// <summary>
		/// Determines whether the current platform is within the editor
		/// </summary>
		public static bool IsEditorPlatform
		{
			// Editor platforms carry both the OS flag and the Editor flag, so this checks only the
			// Editor bit.
			get { return (GetCurrentPlatform() & Platform.Editor) != 0; }
		}

		/// <summary>
		/// Determines whether the current platform is a standalone platform or not
		/// </summary>
		public static bool IsStandalonePlatform
		{
			get 
			{
				Platform platform = GetCurrentPlatform();
				// Unknown is checked first, because it has no Editor bit and would otherwise count
				// as standalone.
				if (platform == Platform.Unknown)
					return false;
				
				return (platform & Platform.Editor) == 0;
			}
		}

		/// <summary>
		/// Determines if the current platform is supported
		/// </summary>
		public static bool CurrentPlatformSupported()
		{
			return GetCurrentPlatform() != Platform.Unknown;
		}
		
		static Platform GetCurrentPlatform()
		{
			switch (Application.platform)
			{
				case RuntimePlatform.WindowsEditor:
					return Platform.Windows | Platform.Editor;
				case RuntimePlatform.WindowsPlayer:
					return Platform.Windows;
				case RuntimePlatform.OSXEditor:
					return Platform.Mac | Platform.Editor;
				case RuntimePlatform.OSXPlayer:
					return Platform.Mac;
				case RuntimePlatform.LinuxPlayer:
					return Platform.Linux;
				// Any runtime not listed here, including Linux editor and all mobile or console
				// targets, reports as unsupported.
				default:
					return Platform.Unknown;
			}
		}
	}
}
