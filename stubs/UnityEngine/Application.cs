// Stand-in for the game engine's application, logging, resources and attribute types; not the engine.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		LinuxPlayer = 13,
		LinuxEditor = 16
	}

	public static class Application
	{
		// The running OS's player unless a test says otherwise
		public static RuntimePlatform platform { get; set; } =
			OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer :
			OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

		// False plays the editor
		public static bool isPlaying { get; set; } = true;

		/// <summary>
		/// Always gives one fixed version string, while Unity reports the version of the engine
		/// actually running.
		/// </summary>
		public static string unityVersion
		{
			get { return "5.6.7f1"; }
		}

		// The scene LoadLevel was last asked for
		public static string loadedLevelName { get; private set; } = "";

		/// <summary>
		/// Only records the requested name; Unity's LoadLevel replaces the loaded scene, which this
		/// stub never does.
		/// </summary>
		public static void LoadLevel(string name)
		{
			loadedLevelName = name;
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			Console.WriteLine("Warning: " + message);
		}

		public static void LogError(object message)
		{
			Console.WriteLine("Error: " + message);
		}

		public static void LogException(Exception exception)
		{
			Console.WriteLine("Exception: " + exception);
		}
	}

	/// <summary>
	/// Reads files below a Resources folder beside the running program, as TextAssets.
	/// </summary>
	public static class Resources
	{
		public static Object Load(string path)
		{
			string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
			if (!Directory.Exists(folder))
				return null;
			foreach (string file in Directory.GetFiles(folder, Path.GetFileName(path) + ".*"))
				return new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
			return null;
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path) as T;
		}
	}

	public static class Random
	{
		private static readonly System.Random generator = new System.Random();

		public static int Range(int min, int max)
		{
			return generator.Next(min, max);
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	public struct Vector3
	{
		private readonly float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	public struct Quaternion
	{
		private readonly float x, y, z, w;

		private Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity
		{
			get { return new Quaternion(0f, 0f, 0f, 1f); }
		}
	}
}
