/*
 * A bundle's load state; Loaded is 0 and NotLoaded is 1.
 */
namespace UMod.Loader
{
	internal enum BundleStatus
	{
		Loaded,
		NotLoaded
	}
}
