using System.IO;

namespace UMod.Shared
{
	/// <summary>
	/// A block of mod data that writes itself to, and reads itself from, a binary stream
	/// </summary>
	public interface IModSerialize
	{
		void Serialize(BinaryWriter writer);

		void Deserialize(BinaryReader reader);
	}
}
