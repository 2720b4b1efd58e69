using UMod.Shared;

namespace UMod
{
	/// <summary>
	/// The descriptive information of a mod that the runtime reads
	/// </summary>
	public interface IModInfo
	{
		string ModName { get; }

		string ModVersion { get; }

		string ModCoreVersion { get; }

		string ModUnityVersion { get; }

		ModIdentifier GetModUniqueIdentifier();
	}
}
