using System;
using System.IO;
using UnityEngine;

namespace UMod.Shared
{
	/// <summary>
	/// The resource file of a mod (the _Resources.umod file), carrying the mod's asset bundle and, when it has
	/// scenes, its scene bundle. On disk it is a FileHeader, a DataHeader, then a ContentHeader per bundle.
	/// </summary>
	public sealed class ModResources : IModSerialize
	{
		const int fileVersion = 1;

		/// <summary>
		/// Gets or sets the raw bytes of the mod's asset bundle
		/// </summary>
		public byte[] ModAssetsBytes				{ get { return assetsBytes; } set { assetsBytes = value; } }

		/// <summary>
		/// Gets or sets the raw bytes of the mod's scene bundle, null when the mod has no scenes
		/// </summary>
		public byte[] ModScenesBytes				{ get { return scenesBytes; } set { scenesBytes = value; } }

		/// <summary>
		/// Gets or sets the mod's assets folder inside the asset bundle
		/// </summary>
		public string RelativePath					{ get { return relativePath; } set { relativePath = value; } }

		/// <summary>
		/// Gets or sets the unpacked asset bundle
		/// </summary>
		public AssetBundle Assets					{ get; set; }

		/// <summary>
		/// Gets or sets the unpacked scene bundle
		/// </summary>
		public AssetBundle Scenes					{ get; set; }

		byte[] assetsBytes;
		byte[] scenesBytes;
		string relativePath			= "";

		/// <summary>
		/// Creates an empty instance
		/// </summary>
		public ModResources()
		{
		}

		/// <summary>
		/// Creates an instance based on the stream of a binary reader.
		/// </summary>
		public ModResources(BinaryReader stream)
		{
			Deserialize(stream);
		}

		/// <summary>
		/// Drops the raw bundle bytes once the bundles are unpacked
		/// </summary>
		public void UnloadUnusedData()
		{
			assetsBytes					= null;
			scenesBytes					= null;
		}

		/// <summary>
		/// Serializes object data to the given binary writer
		/// </summary>
		public void Serialize(BinaryWriter writer)
		{
			FileHeader file				= new FileHeader();
			file.umodIdentifier			= ModFiles.umodFileIdentifier;
			file.modIdentifier			= new byte[ModIdentifier.identifierLength];
			file.fileVersion			= fileVersion;
			file.Serialize(writer);

			DataHeader data				= new DataHeader();
			data.relativePath			= relativePath;
			data.content				= scenesBytes == null ? ContentType.Assets : ContentType.Assets | ContentType.Scenes;
			data.reserved0				= "";
			data.reserved1				= "";
			data.Serialize(writer);

			WriteContent(writer, ContentType.Assets, assetsBytes);
			if (scenesBytes != null)
				WriteContent(writer, ContentType.Scenes, scenesBytes);
		}

		/// <summary>
		/// Deserializes object data from the given binary reader
		/// </summary>
		public void Deserialize(BinaryReader reader)
		{
			FileHeader file				= new FileHeader();
			file.Deserialize(reader);
			if (new string(file.umodIdentifier) != new string(ModFiles.umodFileIdentifier))
				throw new FormatException("The stream does not contain valid mod data");

			DataHeader data				= new DataHeader();
			data.Deserialize(reader);
			relativePath				= data.relativePath;

			assetsBytes					= ReadContent(reader);
			if ((data.content & ContentType.Scenes) != 0)
				scenesBytes				= ReadContent(reader);
		}

		static void WriteContent(BinaryWriter writer, ContentType type, byte[] bytes)
		{
			ContentHeader content		= new ContentHeader();
			content.contentType			= type;
			content.data				= bytes ?? new byte[0];
			content.size				= content.data.Length;
			content.Serialize(writer);
		}

		static byte[] ReadContent(BinaryReader reader)
		{
			ContentHeader content		= new ContentHeader();
			content.Deserialize(reader);
			return content.data;
		}
	}
}
