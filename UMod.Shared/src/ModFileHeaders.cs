using System;
using System.IO;

namespace UMod.Shared
{
	/// <summary>
	/// The header at the start of a mod file, holding the file tag, the mod identifier and the file version
	/// </summary>
	internal struct FileHeader : IModSerialize
	{
		public char[] umodIdentifier;
		public byte[] modIdentifier;
		public int fileVersion;
		public int reserved0;
		public int reserved1;

		/// <summary>
		/// Serializes the header to the given binary writer
		/// </summary>
		public void Serialize(BinaryWriter writer)
		{
			// Writing char[] uses the writer's encoding, and Deserialize reads back exactly the
			// tag length in chars, so a tag with multi-byte characters would fall out of step.
			writer.Write(umodIdentifier);
			// The identifier must be exactly identifierLength bytes, because Deserialize reads
			// that fixed count and no length prefix is written.
			writer.Write(modIdentifier);
			writer.Write(fileVersion);
			writer.Write(reserved0);
			writer.Write(reserved1);
		}

		/// <summary>
		/// Deserializes the header from the given binary reader
		/// </summary>
		public void Deserialize(BinaryReader reader)
		{
			// The field order here must match Serialize exactly; the stream carries no field tags.
			umodIdentifier			= reader.ReadChars(ModFiles.umodFileIdentifier.Length);
			modIdentifier			= reader.ReadBytes(ModIdentifier.identifierLength);
			fileVersion				= reader.ReadInt32();
			reserved0				= reader.ReadInt32();
			reserved1				= reader.ReadInt32();
		}
	}

	/// <summary>
	/// Describes a single data entry inside a mod file, its relative path, content and debug information
	/// </summary>
	internal struct DataHeader : IModSerialize
	{
		public string relativePath;
		public ContentType content;
		public DebugType debug;
		public string reserved0;
		public string reserved1;

		/// <summary>
		/// Serializes the header to the given binary writer
		/// </summary>
		public void Serialize(BinaryWriter writer)
		{
			writer.Write(relativePath);
			// The content type is written as 4 bytes and the debug type as 2, and the reader
			// relies on those widths.
			writer.Write((int)content);
			writer.Write((short)debug);
			writer.Write(reserved0);
			writer.Write(reserved1);
		}

		/// <summary>
		/// Deserializes the header from the given binary reader
		/// </summary>
		public void Deserialize(BinaryReader reader)
		{
			relativePath			= reader.ReadString();
			content					= (ContentType)reader.ReadInt32();
			debug					= (DebugType)reader.ReadInt16();
			reserved0				= reader.ReadString();
			reserved1				= reader.ReadString();
		}
	}

	/// <summary>
	/// A block of raw content data preceded by its type and size
	/// </summary>
	internal struct ContentHeader : IModSerialize
	{
		public ContentType contentType;
		public long size;
		public byte[] data;

		/// <summary>
		/// Serializes the content to the given binary writer
		/// </summary>
		public void Serialize(BinaryWriter writer)
		{
			writer.Write((int)contentType);
			writer.Write(size);
			writer.Write(data);
		}

		/// <summary>
		/// Deserializes the content from the given binary reader
		/// </summary>
		public void Deserialize(BinaryReader reader)
		{
			contentType				= (ContentType)reader.ReadInt32();
			size					= reader.ReadInt64();

			// A size that is negative or above int.MaxValue cannot be read into a single byte
			// array, so it is rejected before any allocation.
			if (size < 0 || size > int.MaxValue)
				throw new FormatException("The stream contains an invalid content size");

			Stream stream			= reader.BaseStream;
			// On seekable streams the declared size must fit in the remaining bytes, so a corrupt
			// header cannot trigger a huge read.
			if (stream.CanSeek && size > stream.Length - stream.Position)
				throw new FormatException("The stream contains an invalid content size");

			data					= reader.ReadBytes((int)size);
		}
	}
}
