/*
 * Shared test harness: EngineTest gives each test default settings in a playing engine and clears
 * up afterwards. ModFolder writes mod folders as the build tool would, and FileServer serves a
 * folder over loopback http. Tests change static state such as UModSettings.Active,
 * Application.isPlaying and Application.platform, so parallel runs are turned off to keep them
 * from overlapping. Load and RunUntil drive the engine by advancing frames until a condition
 * holds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UMod.Scripting.Runtime;
using UMod.Settings;
using UMod.Shared;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UMod.Tests
{
	// Each test starts from default settings in a playing engine, and leaves no mod, object or file behind
	public abstract class EngineTest : IDisposable
	{
		/// <summary>
		/// Captured once, so Dispose can restore the platform after a test changes it.
		/// </summary>
		static readonly RuntimePlatform platform = Application.platform;
		/// <summary>
		/// Each test gets its own new temporary folder, which Dispose deletes.
		/// </summary>
		protected readonly string root = Directory.CreateTempSubdirectory("umod").FullName;

		protected EngineTest()
		{
			UModSettings.ActiveSettings(true);
		}

		public virtual void Dispose()
		{
			// Mods unload first, then every object is destroyed, and one frame lets those destroys
			// take effect.
			Mod.UnloadAllMods();
			foreach (Transform transform in UnityEngine.Object.FindObjectsOfType<Transform>())
				UnityEngine.Object.Destroy(transform.gameObject);
			EngineLoop.AdvanceFrame();
			Application.isPlaying = true;
			Application.platform = platform;
			Directory.Delete(root, true);
		}

		// Runs frames, as a game would, until the condition holds
		protected static void RunUntil(Func<bool> done)
		{
			// Gives up after ten seconds, and the final assert then fails the test.
			DateTime deadline = DateTime.Now.AddSeconds(10);
			while (!done() && DateTime.Now < deadline)
			{
				EngineLoop.AdvanceFrame();
				// The short sleep lets work on other threads move on between frames.
				Thread.Sleep(1);
			}
			Assert.True(done(), "the engine ran out of frames");
		}

		protected static void Frames(int count)
		{
			for (int i = 0; i < count; i++)
				EngineLoop.AdvanceFrame();
		}

		// Loads the mod through Mod, as a game does, and runs frames until the load ends
		protected static ModLoadCompleteArgs Load(string path, out ModHost host)
		{
			ModLoadCompleteArgs result = null;
			host = Mod.LoadMod(new ModPath(path));
			// The load finishes while RunUntil advances frames, and the handler stores its result.
			host.OnModLoadComplete += args => result = args;
			RunUntil(() => result != null);
			return result;
		}

		protected static ModHost LoadOrFail(string path)
		{
			ModHost host;
			Assert.Equal(ModLoadError.NoError, Load(path, out host).ErrorStatus);
			return host;
		}

		// A running mod script, found by its type name
		protected static dynamic Script(string typeName)
		{
			// Searches the scripts of every ScriptExecution and returns the first instance with
			// that type name, or null if none match.
			return UnityEngine.Object.FindObjectsOfType<ScriptExecution>().SelectMany(e => e.ExecutingScripts)
				.Select(p => p.Instance).FirstOrDefault(i => i.GetType().Name == typeName);
		}
	}

	// Builds mods as the build tool would: a descriptor, and a resource file holding zip bundles
	internal static class ModFolder
	{
		public const string Name = "TestMod";
		public static readonly ModIdentifier Identifier = new ModIdentifier("TESTMOD1");

		public static ModInfo Info(string name = Name, string core = "1.0.0", string unity = null, ModContent mask = ModContent.Assets)
		{
			// Unity defaults to the running engine's version, and core to 1.0.0.
			return new ModInfo(core, unity ?? Application.unityVersion, mask, Identifier) { ModName = name, ModVersion = "1.0.0" };
		}

		public static byte[] Zip(IDictionary<string, byte[]> entries)
		{
			MemoryStream stream = new MemoryStream();
			// The archive is disposed before ToArray so its closing data is written; ToArray still
			// works on the closed MemoryStream.
			using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Create))
				foreach (KeyValuePair<string, byte[]> entry in entries)
					using (Stream content = archive.CreateEntry(entry.Key).Open())
						content.Write(entry.Value);
			return stream.ToArray();
		}

		// The asset bundle of a mod with two assets and the listed script assemblies
		public static byte[] Assets(params string[] assemblies)
		{
			Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>
			{
				["Assets/Mods/TestMod/Textures/Stone.png"] = new byte[] { 1, 2, 3 },
				["Assets/Mods/TestMod/Sounds/Step.wav"] = new byte[] { 4, 5 },
			};
			// The assembly listing is added only when assemblies are named.
			if (assemblies.Length > 0)
				entries["Assets/Mods/TestMod/ModAssemblies.bytes"] = Serialize(new ModAssemblyFile(assemblies));
			foreach (string assembly in assemblies)
				entries["Assets/Mods/TestMod/Scripts/" + assembly + ".bytes"] = AssemblyBytes(assembly);
			return Zip(entries);
		}

		public static byte[] AssemblyBytes(string name)
		{
			return File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Resources", name + ".bytes"));
		}

		public static string Write(string root, ModInfo info, byte[] assets, byte[] scenes = null)
		{
			string folder = Directory.CreateDirectory(Path.Combine(root, info.ModName)).FullName;
			// RelativePath matches the lower-cased form of the asset folder used in Assets.
			ModResources resources = new ModResources { ModAssetsBytes = assets, ModScenesBytes = scenes, RelativePath = "assets/mods/testmod" };
			File.WriteAllBytes(Path.Combine(folder, ModFiles.GetFileForMod(info.ModName)), Serialize(info));
			File.WriteAllBytes(Path.Combine(folder, ModFiles.GetDataFileForMod(info.ModName)), Serialize(resources));
			return folder;
		}

		// A mod with the test scripts
		public static string WriteScripted(string root, params string[] assemblies)
		{
			// Without names, the mod carries the TestMod assembly.
			return Write(root, Info(), Assets(assemblies.Length == 0 ? new[] { "TestMod" } : assemblies));
		}

		public static byte[] Serialize(IModSerialize data)
		{
			MemoryStream stream = new MemoryStream();
			// Disposing the writer closes the stream, but ToArray still returns its bytes.
			using (BinaryWriter writer = new BinaryWriter(stream))
				data.Serialize(writer);
			return stream.ToArray();
		}
	}

	// Serves a folder over http on this machine
	internal sealed class FileServer : IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		readonly string folder;
		public readonly string Url;

		public FileServer(string folder)
		{
			this.folder = folder;
			// Binding port 0 gets a free loopback port, which is released so the HttpListener can
			// take it.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
			probe.Stop();
			listener.Prefixes.Add(Url);
			listener.Start();
			// Requests are served on a thread pool task, so the constructor returns at once.
			Task.Run(Serve);
		}

		async Task Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try { context = await listener.GetContextAsync(); }
				catch (Exception) { return; }
				// The unescaped URL path, joined to the folder, names the file; a missing file
				// gets 404.
				string file = Path.Combine(folder, Uri.UnescapeDataString(context.Request.Url.AbsolutePath.TrimStart('/')));
				if (File.Exists(file))
					context.Response.OutputStream.Write(File.ReadAllBytes(file));
				else
					context.Response.StatusCode = 404;
				// Closing sends the response.
				context.Response.Close();
			}
		}

		public void Dispose()
		{
			// Stopping the listener ends Serve.
			listener.Stop();
		}
	}
}
