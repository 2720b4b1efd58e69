/*
 * Class exposure options as combinable bit flags, plus load error codes and load progress stages
 * with fixed explicit values.
 */
using System;

namespace UMod
{
	[Serializable]
	[Flags]
	public enum ModClassExpose
	{
		Public = 1,

		NonPublic = 2,

		ModAttribute = 4,

		/// <summary>
		/// All is 1 | 2 | 4 = 7; Default is 4, the ModAttribute bit alone.
		/// </summary>
		All = (Public | NonPublic | ModAttribute),

		Default = ModAttribute
	}

	public enum ModLoadError
	{
		NoError = 0,
		UnknownError = 1,
		LocalDownloadFailed = 2,
		RemoteDownloadFailed = 3,
		InvalidMod = 4,
		InvalidPath = 5,
		ModNotFound = 6,
		MissingResources = 7,
		UModVersionIncompatibility = 8,
		UnityVersionIncompatibility = 9,
		SecurityError = 10
	}

	public enum ModLoadStatus
	{
		NotLoaded = 0,
		DownloadingInProgress = 1,
		LoadingInProgress = 2,
		LoadingComplete = 3
	}
}
