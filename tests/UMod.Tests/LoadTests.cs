/*
 * Tests the mod runtime from the game's side: loading mods from a folder, over HTTP, from the
 * command line and in batches; the error each kind of broken mod ends in; unloading and cleanup of
 * mod objects; asset lookup and loading; shared asset nodes; scene requests; the mod directory
 * with installs; and the runtime error feed. Mods are written to disk with ModFolder and loaded
 * through Load or LoadOrFail. Steps that finish over later frames are awaited with RunUntil on a
 * condition, or with Frames for a fixed count, since the stub engine only moves when a frame is
 * run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UMod.Debugging;
using UMod.Interface;
using UMod.Settings;
using UMod.Exceptions;
using UMod.Shared;
using UnityEngine;
using Xunit;

namespace UMod.Tests
{
	// A game script that notices mods coming and going
	public class ModWatcher : ModBehaviour
	{
		/// <summary>
		/// Entries are added in the order the notifications arrive, so tests compare against exact
		/// sequences such as loaded then unloaded.
		/// </summary>
		public readonly List<string> seen = new List<string>();
		protected override void OnModLoaded(ModHost host) { seen.Add("loaded"); }
		protected override void OnModUnloaded(ModHost host) { seen.Add("unloaded"); }
	}

	/// <summary>
	/// Has no members; it only marks the shared tree so that copies of it can be found by type once
	/// a node has placed one.
	/// </summary>
	public class Marker : MonoBehaviour
	{
	}

	public class LoadTests : EngineTest
	{
		[Fact]
		public void LoadsALocalModAndReportsOnHostAndMod()
		{
			ModWatcher watcher = new GameObject("Game").AddComponent<ModWatcher>();
			List<ModLoadProgressArgs> progress = new List<ModLoadProgressArgs>();
			List<ModLoadCompleteArgs> global = new List<ModLoadCompleteArgs>();
			// Held in a variable so the finally block can detach it from the static event, where
			// it would otherwise collect the completions of later tests.
			Action<ModHost, ModLoadCompleteArgs> onComplete = (h, args) => global.Add(args);
			Mod.OnModLoadComplete += onComplete;
			Mod.OnModLoadProgress += (h, args) => progress.Add(args);
			try
			{
				ModHost host;
				ModLoadCompleteArgs result;
				string folder = ModFolder.WriteScripted(root);
				// Another program reading the mod's files does not stop the load
				using (File.OpenRead(Path.Combine(folder, ModFiles.GetDataFileForMod(ModFolder.Name))))
					result = Load(folder, out host);

				Assert.True(result.IsLoaded, result.ToString());
				// The completion event fired exactly once for this load, with a result equal to
				// the one the load returned.
				Assert.Equal(new[] { result }, global);
				Assert.True(host.IsModLoaded);
				Assert.True(Mod.IsRunningMods);
				Assert.Equal(1, Mod.RunningModCount);
				Assert.Contains(progress, p => p.Status == ModLoadStatus.LoadingInProgress);
				Assert.Equal(new[] { "loaded" }, watcher.seen);
				Assert.True(result.ElapsedLoadTime >= TimeSpan.Zero);
			}
			finally
			{
				Mod.OnModLoadComplete -= onComplete;
			}
		}

		/// <summary>
		/// Loads a mod that must fail, checks that its host did not end up loaded, and returns the
		/// reported error.
		/// </summary>
		static ModLoadError LoadError(string path)
		{
			ModHost host;
			ModLoadError error = Load(path, out host).ErrorStatus;
			Assert.False(host.IsModLoaded);
			return error;
		}

		[Fact]
		public void EveryLoadFailureEndsInItsErrorWithNothingLoaded()
		{
			ModLoadCompleteArgs invalid = null;
			Action<ModHost, ModLoadCompleteArgs> onComplete = (h, args) => invalid = args;
			Mod.OnModLoadComplete += onComplete;
			// No frame runs between this call and the assertion, so for a missing folder the
			// completion event must already have fired inside LoadMod.
			Mod.LoadMod(new ModPath(Path.Combine(root, "Missing")));
			Mod.OnModLoadComplete -= onComplete;
			Assert.Equal(ModLoadError.InvalidPath, invalid.ErrorStatus);

			Assert.Equal(ModLoadError.InvalidPath, LoadError(Directory.CreateDirectory(Path.Combine(root, "Empty")).FullName));
			// Core 2.0.1 is newer than the runtime's 2.0.0 from UModVersion, so the mod is
			// refused.
			Assert.Equal(ModLoadError.UModVersionIncompatibility, LoadError(ModFolder.Write(root, ModFolder.Info("Newer", core: "2.0.1"), ModFolder.Assets())));
			Assert.Equal(ModLoadError.UnityVersionIncompatibility, LoadError(ModFolder.Write(root, ModFolder.Info("Older", unity: "4.0.0"), ModFolder.Assets())));
			// Three bytes are not a zip archive, which the stub AssetBundle turns into a request
			// with no bundle, and the load ends as InvalidMod.
			Assert.Equal(ModLoadError.InvalidMod, LoadError(ModFolder.Write(root, ModFolder.Info("Corrupt"), new byte[] { 1, 2, 3 })));
			// The mask declares scenes, but only an assets bundle is written, so the missing
			// scenes are reported.
			Assert.Equal(ModLoadError.MissingResources, LoadError(ModFolder.Write(root, ModFolder.Info("NoScenes", mask: ModContent.Assets | ModContent.Scenes), ModFolder.Assets())));
			Assert.Equal(0, Mod.RunningModCount);
		}

		[Fact]
		public void LoadsAModServedOverHttp()
		{
			ModFolder.WriteScripted(root);
			using (FileServer server = new FileServer(root))
			{
				ModHost host = LoadOrFail(server.Url + ModFolder.Name);
				Assert.NotNull(host.Assets.Find("stone"));
				Assert.NotNull(Script("CountingScript"));
			}
		}

		[Fact]
		public void CommandLineModsAreParsedAndLoaded()
		{
			string folder = ModFolder.WriteScripted(root);
			List<string> announced = new List<string>();
			Action<ModPath> onPath = path => announced.Add(path.ModName);
			ModCommandLine.OnModCommandLine += onPath;
			try
			{
				ModCommandLine.Parse();
				// With the token changed, each --mod= item in the string below is read as one mod
				// path.
				UModSettings.Active.commandLineToken = "--mod=%PATH%";
				ModCommandLine.ParseString("--mod=" + folder + " --mod=" + Path.Combine(root, "Missing"));
				Assert.True(ModCommandLine.HasMods);
				Assert.Equal(ModFolder.Name, ModCommandLine.SingleMod.ModName);
				Assert.Equal(2, ModCommandLine.AllMods.Count());
				// The event fires for both paths; the missing folder is announced with an empty
				// ModName.
				Assert.Equal(new[] { ModFolder.Name, "" }, announced);

				Mod.Initialize(true);
				// Only the existing folder can load, so one mod runs while both command line paths
				// got a host.
				RunUntil(() => Mod.RunningModCount == 1);
				Assert.Equal(2, ModHost.AllModHosts.Length);
			}
			finally
			{
				ModCommandLine.OnModCommandLine -= onPath;
			}

			Application.platform = RuntimePlatform.LinuxEditor;
			Assert.Throws<ModNotSupportedException>(() => Mod.Initialize());
		}

		[Fact]
		public void LoadsEveryModInTheDirectoryAndEveryPathOfABatch()
		{
			ModFolder.Write(root, ModFolder.Info("First"), ModFolder.Assets());
			ModFolder.Write(root, ModFolder.Info("Second"), ModFolder.Assets());
			// Holds no mod files, so the directory load does not count it.
			Directory.CreateDirectory(Path.Combine(root, "NotAMod"));
			ModDirectory.DirectoryLocation = root;

			Assert.Equal(2, Mod.LoadAllMods().Count());
			Assert.Single(Mod.BatchLoadMods(new[] { new ModPath(Path.Combine(root, "First")) }).ToList());
			// Two from the directory plus one from the batch: First loads a second time and counts
			// again, giving 3 running mods.
			RunUntil(() => Mod.RunningModCount == 3);
		}

		[Fact]
		public void UnloadingTellsTheGameAndDestroysModObjectsAndTheHost()
		{
			ModWatcher watcher = new GameObject("Game").AddComponent<ModWatcher>();
			ModHost host = LoadOrFail(ModFolder.WriteScripted(root));
			GameObject spawned = new GameObject("Spawned");
			// Ties a game-made object to the mod, so unloading with true destroys it as well, as
			// the assertions below show.
			ModObjectIdentity.AssociateObject(spawned);

			host.UnloadMod(true);
			// The stub's Destroy only queues objects; the frame runs the queued destroys, after
			// which destroyed engine objects compare equal to null though the references remain.
			Frames(1);
			Assert.False(host.IsModLoaded);
			Assert.True(host == null);
			Assert.True(spawned == null);
			Assert.Equal(new[] { "loaded", "unloaded" }, watcher.seen);
			Assert.Null(Script("CountingScript"));
		}

		[Fact]
		public void AModDestroysItsOwnObjectsAndUnloadsItself()
		{
			ModHost host = LoadOrFail(ModFolder.WriteScripted(root));
			// The mod-side host handle is taken from the loaded script, so the calls below act as
			// the mod would.
			IModHost modHost = ((ModScript)Script("CountingScript")).ModHost;
			// Each object is tied to the master identity created last before it: Ours to this
			// mod's name, Theirs to Other with the same identifier.
			ModIdentity.CreateMasterIdentity(ModFolder.Name, "1.0.0", ModFolder.Identifier);
			GameObject ours = new GameObject("Ours");
			ModObjectIdentity.AssociateObject(ours);
			ModIdentity.CreateMasterIdentity("Other", "1.0.0", ModFolder.Identifier);
			GameObject theirs = new GameObject("Theirs");
			ModObjectIdentity.AssociateObject(theirs);

			// Only the object tied to this mod's name goes; Theirs survives until the full unload
			// below removes it too.
			modHost.DestroyModObjects();
			Frames(1);
			Assert.True(ours == null);
			Assert.False(theirs == null);

			modHost.UnloadMod();
			Frames(1);
			Assert.True(host == null);
			Assert.True(theirs == null);
		}

		[Fact]
		public void AssetsAreFoundLoadedAndInstantiatedByEveryLookup()
		{
			IModAssets assets = LoadOrFail(ModFolder.Write(root, ModFolder.Info(), ModFolder.Assets())).Assets;
			// Names drop folder and extension; relative names drop only the extension and the
			// prefix, so assets/mods/testmod/textures/stone.png lists as textures/stone.
			Assert.Equal(new[] { "stone", "step" }, assets.FindAllNames());
			Assert.Equal(new[] { "textures/stone", "sounds/step" }, assets.FindAllRelativeNames());

			// Lookup ignores case and accepts the short name, the relative or full path with
			// extension, or the AssetID, each giving the same asset object.
			IModAsset stone = assets.Find("Stone");
			Assert.Same(stone, assets.Find("textures/stone.png"));
			Assert.Same(stone, assets.Find("assets/mods/testmod/textures/stone.png"));
			Assert.Same(stone, assets.Find(stone.AssetID));
			Assert.Null(assets.Find("stone.wav"));
			Assert.Same(stone, assets.FindAllInFolder("textures").Single());
			Assert.Same(stone, assets.FindAllWithExtension(".PNG").Single());
			Assert.Same(stone, assets.FindAllInFolderWithExtension("assets/mods", ".png").Single());
			// An extension must start with a dot; case does not matter, as .PNG matched above.
			Assert.Throws<ArgumentException>(() => assets.FindAllWithExtension("png"));

			Assert.Equal(new byte[] { 1, 2, 3 }, assets.Load<TextAsset>("stone").bytes);
			TextAsset copy = assets.Instantiate<TextAsset>("stone", new Vector3(1, 2, 3), Quaternion.identity);
			// A TextAsset is no GameObject, so the stub makes a field copy named stone(Clone) and
			// ignores the position and rotation.
			Assert.Equal("stone(Clone)", copy.name);
			TextAsset step = null;
			assets.LoadAsync<TextAsset>("step", asset => step = asset);
			// A stub bundle request is done only from the next frame, so the callback needs frames
			// to run.
			RunUntil(() => step != null);
			Assert.Equal(new byte[] { 4, 5 }, step.bytes);

			Assert.True(ModAssets.HasAsset("step"));
			// The stub bundle creates a new TextAsset on every load, so getting the same object
			// shows the runtime reuses the one already loaded.
			Assert.Same(step, ModAssets.Load<TextAsset>("step"));
			Assert.Null(ModAssets.Load("nothing"));

			Mod.UnloadAllMods(false);
			Assert.Throws<ModNotLoadedException>(() => stone.Load());
		}

		[Fact]
		public void SharedAssetNodesAreFilledOnlyWhileSharingIsOn()
		{
			LoadOrFail(ModFolder.Write(root, ModFolder.Info(), ModFolder.Assets()));
			GameObject tree = new GameObject("Tree");
			tree.AddComponent<Marker>();
			Material red = new Material { name = "Red" };
			UModSettings.Active.assets.sharedAssets.AddRange(new UnityEngine.Object[] { tree, red });

			// The nodes are built in the editor and awake when the game instantiates them
			Application.isPlaying = false;
			GameObject spot = new GameObject("Spot");
			spot.transform.position = new Vector3(4, 5, 6);
			// AddComponent runs Awake before nodeLink is assigned, so the nodes are added while
			// isPlaying is false; Instantiate below copies nodeLink with the other fields and
			// wakes each copy with it already set.
			spot.AddComponent<PrefabNode>().nodeLink = "Tree";
			GameObject wall = new GameObject("Wall");
			wall.AddComponent<Renderer>();
			wall.AddComponent<MaterialNode>().nodeLink = "Red";
			Application.isPlaying = true;

			GameObject litWall = UnityEngine.Object.Instantiate(wall);
			UnityEngine.Object.Instantiate(spot);
			Frames(1);
			Assert.Same(red, litWall.GetComponent<Renderer>().material);
			// The original tree's Marker sits at the default position, so a Marker at (4, 5, 6)
			// must belong to a tree placed at the spot.
			Assert.Contains(UnityEngine.Object.FindObjectsOfType<Marker>(), m => m.transform.position.Equals(new Vector3(4, 5, 6)));

			UModSettings.Active.assets.allowAssetSharing = false;
			// With sharing off, a fresh copy gets no material, and no frame is needed to see it.
			Assert.Null(UnityEngine.Object.Instantiate(wall).GetComponent<Renderer>().material);
		}

		[Fact]
		public void SceneRequestsAreObeyedRefusedOrHandedToListeners()
		{
			// The stub bundle lowercases entry names, so this scene's path becomes
			// assets/scenes/arena.unity.
			byte[] scenes = ModFolder.Zip(new Dictionary<string, byte[]> { ["Assets/Scenes/Arena.unity"] = new byte[1] });
			IModHost host = LoadOrFail(ModFolder.Write(root, ModFolder.Info(mask: ModContent.Assets | ModContent.Scenes), ModFolder.Assets(), scenes));

			host.LoadDefaultScene();
			Assert.Equal("assets/scenes/arena.unity", Application.loadedLevelName);

			UModSettings.Active.allowSceneChanges = false;
			host.LoadScene("Forbidden");
			Assert.Equal("assets/scenes/arena.unity", Application.loadedLevelName);

			UModSettings.Active.allowSceneChanges = true;
			string requested = null;
			Action<string> listener = scene => requested = scene;
			ModScene.OnModSceneLoadRequest += listener;
			// With a listener attached, the request is handed to it and the engine is not asked to
			// change scene.
			ModScene.RequestSceneChange("Lobby");
			ModScene.OnModSceneLoadRequest -= listener;
			Assert.Equal("Lobby", requested);
			Assert.Equal("assets/scenes/arena.unity", Application.loadedLevelName);
		}

		[Fact]
		public void TheModDirectoryAnswersFromDisk()
		{
			// A relative path is refused by the setter; a missing absolute one is accepted but not
			// set up.
			Assert.Throws<InvalidModDirectoryException>(() => ModDirectory.DirectoryLocation = "relative/mods");
			ModDirectory.DirectoryLocation = Path.Combine(root, "Missing");
			Assert.False(ModDirectory.IsSetup);
			// ToList makes the listing actually run inside the lambda, even if it is produced
			// lazily, so Assert.Throws sees the throw.
			Assert.Throws<InvalidModDirectoryException>(() => ModDirectory.GetModNames().ToList());

			ModDirectory.DirectoryLocation = root;
			Assert.False(ModDirectory.HasMods);
			ModFolder.Write(root, ModFolder.Info(), ModFolder.Assets());
			Directory.CreateDirectory(Path.Combine(root, "Loose"));

			Assert.True(ModDirectory.IsSetup);
			Assert.True(ModDirectory.HasMods);
			Assert.Equal(new[] { ModFolder.Name }, ModDirectory.GetModNames());
			Assert.Equal(ModFolder.Name, ModDirectory.GetModPaths().Single().ModName);
			Assert.Equal(ModFolder.Identifier, ModDirectory.GetMods().Single().GetModUniqueIdentifier());
			Assert.Equal("1.0.0", ModDirectory.GetMod(ModFolder.Name).ModVersion);
			Assert.Null(ModDirectory.GetMod("Loose"));
			// Checks by name and version need the exact version; the identifier check takes no
			// version.
			Assert.True(ModDirectory.IsModInstalled(ModFolder.Name, "1.0.0"));
			Assert.False(ModDirectory.IsModInstalled(ModFolder.Name, "2.0.0"));
			Assert.True(ModDirectory.IsModInstalled(ModFolder.Identifier));
			Assert.Throws<InvalidModPathException>(() => ModDirectory.GetModPath("Nothing"));
		}

		[Fact]
		public void InstallsAModFromAFolderOrAUrl()
		{
			string source = Directory.CreateDirectory(Path.Combine(root, "Source")).FullName;
			ModFolder.Write(source, ModFolder.Info(), ModFolder.Assets());
			ModFolder.Write(source, ModFolder.Info("Remote"), ModFolder.Assets());
			Directory.CreateDirectory(Path.Combine(source, "Broken"));
			// Corrupt is written as a mod, then the file GetFileForMod names is overwritten with
			// three bytes.
			File.WriteAllBytes(Path.Combine(ModFolder.Write(source, ModFolder.Info("Corrupt"), ModFolder.Assets()), ModFiles.GetFileForMod("Corrupt")), new byte[] { 1, 2, 3 });
			ModDirectory.DirectoryLocation = Directory.CreateDirectory(Path.Combine(root, "Mods")).FullName;
			string resources = ModFiles.GetDataFileForMod(ModFolder.Name);
			// A longer file left behind in the mod's folder is replaced whole
			File.WriteAllBytes(Path.Combine(Directory.CreateDirectory(Path.Combine(ModDirectory.DirectoryLocation, ModFolder.Name)).FullName, resources), new byte[100000]);

			List<string> events = new List<string>();
			int progress = 0;
			Action<ModPath> installed = path => events.Add("installed " + path.ModName);
			Action<ModPath> failed = path => events.Add("failed " + path.ModName);
			Action<ModLoadProgressArgs> onProgress = args => progress++;
			ModDirectory.OnModInstalled += installed;
			ModDirectory.OnModInstallFailed += failed;
			ModDirectory.OnModInstallProgress += onProgress;
			try
			{
				ModDirectory.InstallMod(Path.Combine(source, ModFolder.Name));
				// Each install is awaited before the next starts, so the events arrive in a fixed
				// order.
				RunUntil(() => events.Count == 1);
				using (FileServer server = new FileServer(source))
				{
					ModDirectory.InstallMod(server.Url + "Remote");
					// The server must stay up until the remote install is done, so the wait is
					// inside the using block.
					RunUntil(() => events.Count == 2);
				}
				ModDirectory.InstallMod(Path.Combine(source, "Broken"));
				RunUntil(() => events.Count == 3);
				ModDirectory.InstallMod(Path.Combine(source, "Corrupt"));
				RunUntil(() => events.Count == 4);
			}
			finally
			{
				ModDirectory.OnModInstalled -= installed;
				ModDirectory.OnModInstallFailed -= failed;
				ModDirectory.OnModInstallProgress -= onProgress;
			}

			Assert.Equal(new[] { "installed TestMod", "installed Remote", "failed Broken", "failed Corrupt" }, events);
			Assert.True(progress > 0);
			// Sorted so the comparison does not depend on listing order; Remote sorts before
			// TestMod, and Broken and Corrupt, which failed, are absent.
			Assert.Equal(new[] { "Remote", ModFolder.Name }, ModDirectory.GetModNames().OrderBy(n => n));
			// Comparing whole contents would show any bytes of the 100000-byte file left past the
			// end of the shorter copy.
			Assert.Equal(File.ReadAllBytes(Path.Combine(source, ModFolder.Name, resources)), File.ReadAllBytes(Path.Combine(ModDirectory.DirectoryLocation, ModFolder.Name, resources)));
			Assert.Throws<InvalidOperationException>(() => ModDirectory.InstallMod(Path.Combine(source, ModFolder.Name)));
		}

		[Fact]
		public void RuntimeErrorsAreQueuedHandedOnAndLogged()
		{
			List<RuntimeError> received = new List<RuntimeError>();
			RuntimeErrorFeed.onErrorRecieved = received.Add;
			StringWriter console = new StringWriter();
			TextWriter standardOut = Console.Out;
			// The stub Debug writes to the console, so redirecting it captures what the feed logs;
			// finally restores it and detaches the handler.
			Console.SetOut(console);
			try
			{
				RuntimeError.Warning(this, "low fuel");
				RuntimeError.Exception(this, new InvalidOperationException("engine stall"));
				for (int i = 0; i < 40; i++)
					RuntimeError.Error(this, "error " + i);
			}
			finally
			{
				Console.SetOut(standardOut);
				RuntimeErrorFeed.onErrorRecieved = null;
			}

			// 1 warning, 1 exception and 40 errors give 42 handed on.
			Assert.Equal(42, received.Count);
			Assert.True(received[1].IsException);
			// The feed keeps only the 32 most recent of the 42, ending with error 39.
			Assert.Equal(32, RuntimeErrorFeed.Errors.Count());
			Assert.Equal("error 39", RuntimeErrorFeed.Errors.Last().Message);
			Assert.Contains("low fuel", console.ToString());
			Assert.Contains("error 39", console.ToString());
		}
	}
}
