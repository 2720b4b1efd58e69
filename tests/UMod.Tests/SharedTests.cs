/*
 * Tests the shared library. It checks that mod files round-trip through their serialized form and
 * refuse foreign bytes, and that versions compare part by part. It also covers log level
 * filtering, object identities with their events, both cache kinds, byte-based identifiers, and
 * small helpers for arrays, events, attributes, platforms and coroutines. Several tests change
 * static state, such as the console, the log mode, event handlers and Application.platform, and
 * restore it in finally blocks or through EngineTest.Dispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UMod.Shared;
using UnityEngine;
using Xunit;

namespace UMod.Tests
{
	public class SharedTests : EngineTest
	{
		/// <summary>
		/// Wraps bytes for the constructors that read serialized mod data.
		/// </summary>
		static BinaryReader Reader(byte[] bytes)
		{
			return new BinaryReader(new MemoryStream(bytes));
		}

		[Fact]
		public void ModFilesReadBackWhatWasWrittenAndRefuseOtherData()
		{
			ModInfo info = new ModInfo("1.2.3", "5.6.7f1", ModContent.Assets | ModContent.Scenes, ModFolder.Identifier)
				{ ModName = "Forest", ModVersion = "0.9.1", ModAuthor = "Ann", ModDescription = "Trees" };
			ModInfo infoRead = new ModInfo(Reader(ModFolder.Serialize(info)));
			// ToString covers the descriptive fields, and the Unity version is checked separately.
			Assert.Equal(info.ToString(), infoRead.ToString());
			Assert.Equal("5.6.7f1", infoRead.ModUnityVersion);

			ModResources resources = new ModResources { ModAssetsBytes = new byte[] { 1, 2 }, ModScenesBytes = new byte[] { 3 }, RelativePath = "assets/forest" };
			ModResources resourcesRead = new ModResources(Reader(ModFolder.Serialize(resources)));
			Assert.Equal(new byte[] { 1, 2 }, resourcesRead.ModAssetsBytes);
			Assert.Equal(new byte[] { 3 }, resourcesRead.ModScenesBytes);
			Assert.Equal("assets/forest", resourcesRead.RelativePath);
			// Scene bytes left null are written and read back as null.
			Assert.Null(new ModResources(Reader(ModFolder.Serialize(new ModResources { ModAssetsBytes = new byte[] { 9 } }))).ModScenesBytes);

			ModAssemblyFile listing = new ModAssemblyFile();
			listing.Deserialize(Reader(ModFolder.Serialize(new ModAssemblyFile(new[] { "Core", "Forest" }))));
			Assert.Equal(new[] { "Core", "Forest" }, listing.RequiredAssemblies);

			// Bytes that begin like a zip but are no mod file make both readers throw
			// FormatException.
			byte[] notAMod = Encoding.ASCII.GetBytes("PK this is no mod file at all");
			Assert.Throws<FormatException>(() => new ModInfo(Reader(notAMod)));
			Assert.Throws<FormatException>(() => new ModResources(Reader(notAMod)));
		}

		[Fact]
		public void VersionsParseAndCompareByPart()
		{
			// The current version is 2.0.0.
			Assert.Equal("2.0.0", ModVersion<UModVersion>.VersionString());
			Assert.True(ModVersion<UModVersion>.IsSameVersionOrLower("1.9.9"));
			Assert.True(ModVersion<UModVersion>.IsSameVersionOrLower("2.0.0"));
			Assert.False(ModVersion<UModVersion>.IsSameVersionOrLower("2.0.1"));
			// Parts compare as numbers, so 10.0.0 is higher even though "10" sorts before "2" as
			// text; two-part or non-numeric strings are rejected.
			Assert.False(ModVersion<UModVersion>.IsSameVersionOrLower("10.0.0"));
			Assert.False(ModVersion<UModVersion>.IsSameVersionOrLower("2.0"));
			Assert.False(ModVersion<UModVersion>.IsSameVersionOrLower("two.0.0"));

			int major, minor, revision;
			// Spaces around the parts are accepted.
			Assert.True(new UModVersion().TryParse(" 3 . 4 . 5 ", out major, out minor, out revision));
			Assert.Equal((3, 4, 5), (major, minor, revision));
			Assert.False(new UModVersion().TryParse("3.x.5", out major, out minor, out revision));
			// A failed parse still leaves 1, 0, 0 in the out values.
			Assert.Equal((1, 0, 0), (major, minor, revision));
		}

		[Fact]
		public void LogLevelsSilenceWhatLiesAboveThem()
		{
			StringWriter console = new StringWriter();
			TextWriter standardOut = Console.Out;
			Console.SetOut(console);
			// The console is captured, and the finally block restores it and the log mode so later
			// tests are unaffected.
			try
			{
				Log.SetLogMode(LogLevel.Errors);
				Log.Message(this, "hidden message");
				Log.Warning(this, "hidden warning");
				// The two parts are joined with a space, giving "shown error".
				Log.Error(this, "shown", "error");
				Log.Exception(new Exception("shown exception"));
			}
			finally
			{
				Log.SetLogMode(LogLevel.Messages);
				Console.SetOut(standardOut);
			}

			Assert.DoesNotContain("hidden", console.ToString());
			Assert.Contains("shown error", console.ToString());
			Assert.Contains("shown exception", console.ToString());
		}

		[Fact]
		public void ObjectsGetTheMasterIdentityAndAUniqueId()
		{
			List<string> events = new List<string>();
			// Records each created and destroyed event in order, to compare at the end.
			Action<ModObjectIdentity> created = id => events.Add("created " + id.name + " of " + id.ModIdentity.ModName), destroyed = id => events.Add("destroyed " + id.name);
			ModObjectIdentity.OnModObjectCreated += created;
			ModObjectIdentity.OnModObjectDestroyed += destroyed;
			try
			{
				// Objects associated after this get this master identity.
				ModIdentity.CreateMasterIdentity("Forest", "0.9.1", ModFolder.Identifier);
				GameObject first = new GameObject("First");
				ModObjectIdentity a = ModObjectIdentity.AssociateObject(first);
				ModObjectIdentity b = ModObjectIdentity.AssociateObject(new GameObject("Second"));

				// Associating the same object again returns the identity it already has; null
				// gives null.
				Assert.Same(a, ModObjectIdentity.AssociateObject(first));
				Assert.Null(ModObjectIdentity.AssociateObject(null));
				Assert.Equal(new ModIdentity("Forest", "0.9.1", ModFolder.Identifier), a.ModIdentity);
				Assert.NotEqual(a.ObjectIdentity, b.ObjectIdentity);
				// The hash holds values above int.MaxValue.
				Assert.True(a.ObjectIdentity.Hash > int.MaxValue);
				Assert.Same(b, ModObjectIdentity.FindWithIdentifier(b.ObjectIdentity));

				// After the destroy and a frame, the identity can no longer be found, and the
				// destroyed event has fired.
				UnityEngine.Object.Destroy(first);
				Frames(1);
				Assert.Null(ModObjectIdentity.FindWithIdentifier(a.ObjectIdentity));
			}
			finally
			{
				ModObjectIdentity.OnModObjectCreated -= created;
				ModObjectIdentity.OnModObjectDestroyed -= destroyed;
			}
			Assert.Equal(new[] { "created First of Forest", "created Second of Forest", "destroyed First" }, events);
		}

		[Fact]
		public void CachesKeepOrReplaceItemsAsTheirRulesSay()
		{
			Cache<string> byPredicate = new Cache<string>();
			byPredicate.CacheItem(s => s.StartsWith("a"), "apple");
			// "avocado" is not stored because "apple" already matches the same predicate, so the
			// indexer still returns apple.
			byPredicate.CacheItem(s => s.StartsWith("a"), "avocado");
			byPredicate.CacheItem(null, "banana");
			byPredicate.CacheItem(null, "banana");
			Assert.Equal("apple", byPredicate[s => s.StartsWith("a")]);
			Assert.False(byPredicate.HasCachedItem(s => s == "avocado"));
			// After ClearCache nothing is found, including the banana items cached with a null
			// predicate.
			byPredicate.ClearCache();
			Assert.False(byPredicate.HasCachedItem(s => s == "banana"));

			Cache<int, string> byKey = new Cache<int, string>();
			byKey.CacheItem(1, "one");
			// Keyed caching replaces: key 1 now maps to "uno", and an unknown key gives null.
			byKey.CacheItem(1, "uno");
			Assert.Equal("uno", byKey[1]);
			Assert.Null(byKey[2]);
		}

		[Fact]
		public void IdentifiersCompareByTheirBytes()
		{
			// Built by implicit conversion from a string, and equal to an identifier made from the
			// same ASCII bytes.
			ModIdentifier id = "PUBLISHR";
			Assert.True(id == new ModIdentifier(Encoding.ASCII.GetBytes("PUBLISHR")));
			Assert.Equal("PUBLISHR", new ModIdentifier((byte[])id).FriendlyIdentifier);
			Assert.True(new ModIdentifier(new byte[3]) == new ModIdentifier());
			Assert.False(id == null);
			// A short string is padded with zero bytes to eight bytes.
			Assert.Equal(Encoding.ASCII.GetBytes("SHORT\0\0\0"), (byte[])new ModIdentifier("SHORT"));
			// The hash code agrees with byte equality, so a HashSet finds an equal identifier.
			Assert.Contains(new ModIdentifier(Encoding.ASCII.GetBytes("PUBLISHR")), new HashSet<ModIdentifier> { id });
		}

		[Fact]
		public void HelpersBehaveAsTheirCommentsSay()
		{
			int[] numbers = { 1, 2, 1 };
			// Starting from {1,2,1}, the two adds give {1,2,1,3,4,5}; Remove drops only the first
			// 1, leaving {2,1,3,4,5}.
			ArrayUtility.Add(ref numbers, 3);
			ArrayUtility.AddRange(ref numbers, new[] { 4, 5 });
			ArrayUtility.Remove(ref numbers, 1);
			Assert.Equal(new[] { 2, 1, 3, 4, 5 }, numbers);
			// RemoveAt(0) leaves {1,3,4,5}, which still contains 5.
			ArrayUtility.RemoveAt(ref numbers, 0);
			Assert.True(ArrayUtility.Contains(ref numbers, 5));
			ArrayUtility.Clear(ref numbers);
			Assert.Empty(numbers);

			// A null delegate returns the default, 0; otherwise it is called, so 2 becomes 4.
			Assert.Equal(0, ModEvent.Invoke<int>(null));
			Assert.Equal(4, ModEvent.Invoke<int, int>(x => x * 2, 2));
			Assert.True(ModReflect.HasAttribute<ModClassAttribute>(typeof(Hero)));
			Assert.Equal(ModClassExpose.Public, ModReflect.GetAttribute<ModClassAttribute>(typeof(Door)).ExposeSettings);
			Assert.Empty(ModReflect.GetAttributes<ModClassAttribute>(typeof(Chest)));

			// EngineTest.Dispose restores the platform after these changes.
			Application.platform = RuntimePlatform.WindowsEditor;
			Assert.True(ModPlatform.IsEditorPlatform);
			Assert.False(ModPlatform.IsStandalonePlatform);
			Application.platform = RuntimePlatform.LinuxEditor;
			// A Linux editor counts as unsupported and not standalone, while an OS X player is
			// standalone.
			Assert.False(ModPlatform.CurrentPlatformSupported());
			Assert.False(ModPlatform.IsStandalonePlatform);
			Application.platform = RuntimePlatform.OSXPlayer;
			Assert.True(ModPlatform.IsStandalonePlatform);

			bool finished = false;
			// The coroutine finishes a frame later, and two more frames leave no ModRoutine object
			// behind.
			ModRoutine.startCoroutine(NextFrame(() => finished = true));
			RunUntil(() => finished);
			Frames(2);
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<ModRoutine>());
		}

		/// <summary>
		/// Yields once, so done runs on a later frame, not on the first step.
		/// </summary>
		static IEnumerator NextFrame(Action done)
		{
			yield return null;
			done();
		}
	}
}
