/*
 * Tests the scripting side of a loaded mod: the lifecycle of its scripts, the setting that gates
 * behaviour scripts, and loading assemblies into a ScriptDomain from bytes, a path, resources or
 * an AssemblyName. They also cover security checks that refuse assemblies, a mod ending in
 * SecurityError, message broadcasts, and a mod object relinking its script from saved fields.
 * Running scripts are found through Script and read through dynamic, so their counter fields need
 * no compile-time types.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security;
using UMod.Interface;
using UMod.Interface.Link;
using UMod.Scripting;
using UMod.Scripting.Security;
using UMod.Settings;
using UMod.Shared;
using UnityEngine;
using Xunit;

namespace UMod.Tests
{
	public class ScriptTests : EngineTest
	{
		[Fact]
		public void ModScriptsRunThroughTheirLifecycle()
		{
			ModHost host = LoadOrFail(ModFolder.WriteScripted(root));
			// Three frames run, so each counter must show three updates and one load.
			Frames(3);
			dynamic script = Script("CountingScript"), behaviour = Script("CountingBehaviour");
			foreach (dynamic counter in new[] { script, behaviour })
			{
				Assert.Equal(1, (int)counter.loaded);
				Assert.Equal(3, (int)counter.updates);
				Assert.True((bool)counter.sawHost);
			}

			// The frame after unloading lets the destroy take effect before the checks.
			host.UnloadMod(true);
			Frames(1);
			Assert.Equal(1, (int)script.unloaded);
			Assert.Equal(1, (int)behaviour.unloaded);
			// The cast makes the comparison use UnityEngine.Object equality, which reports a
			// destroyed object as null.
			Assert.True((UnityEngine.Object)behaviour == null);
		}

		[Fact]
		public void BehaviourScriptsRunOnlyWhereTheSettingsAllowThem()
		{
			// The EngineTest constructor resets settings, so this change lasts only for this test.
			UModSettings.Active.script.allowCustomModBehaviours = false;
			LoadOrFail(ModFolder.WriteScripted(root));
			Assert.NotNull(Script("CountingScript"));
			Assert.Null(Script("CountingBehaviour"));
		}

		[Fact]
		public void MoreAssembliesLoadFromEverySourceAndRestrictedOnesAreRefused()
		{
			// The mod lists no assemblies, so the domain starts empty.
			ScriptDomain domain = LoadOrFail(ModFolder.Write(root, ModFolder.Info(), ModFolder.Assets())).ScriptDomain;
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", "TestMod.bytes");
			Assert.NotNull(domain.LoadAssembly(File.ReadAllBytes(file)).RawAssembly.GetType("TestMod.CountingScript"));
			Assert.NotNull(domain.LoadAssembly(file));
			// Loading by bytes or by path adds assemblies but starts no script; only
			// LoadAndActivateAssemblyFromResources does.
			Assert.Null(Script("CountingScript"));
			domain.LoadAndActivateAssemblyFromResources("TestMod");
			Assert.NotNull(Script("CountingScript"));
			string runtime = Path.GetDirectoryName(typeof(object).Assembly.Location);
			Assert.Equal("System.Xml", domain.LoadAssembly(new AssemblyName("System.Xml") { CodeBase = Path.Combine(runtime, "System.Xml.dll") }).RawAssembly.GetName().Name);
			// Bytes, path, resources and System.Xml make four assemblies.
			Assert.Equal(4, domain.Assemblies.Length);

			// The unsafe assembly is refused three ways: the check returns false, LoadAssembly
			// throws, and TryLoadAndActivateAssembly returns false with a null result. The count
			// stays at four.
			byte[] unsafeAssembly = ModFolder.AssemblyBytes("UnsafeMod");
			Assert.False(domain.SecurityCheckAssembly(unsafeAssembly));
			Assert.Throws<SecurityException>(() => domain.LoadAssembly(unsafeAssembly));
			Assert.Throws<SecurityException>(() => domain.LoadAssembly(new AssemblyName("System.IO.Compression.ZipFile") { CodeBase = Path.Combine(runtime, "System.IO.Compression.ZipFile.dll") }));
			ScriptAssembly refused;
			Assert.False(domain.TryLoadAndActivateAssembly(unsafeAssembly, out refused));
			Assert.Null(refused);
			Assert.Equal(4, domain.Assemblies.Length);
			// Restrictions are read when the check runs, so adding System.Runtime now fails the
			// test assembly that loaded earlier.
			UModSettings.Active.security.restrictions.Add(new NamespaceRestriction("System.Runtime"));
			Assert.False(domain.SecurityCheckAssembly(File.ReadAllBytes(file)));

			// With checks off, the same unsafe bytes load.
			UModSettings.Active.security.performSecurityChecks = false;
			Assert.NotNull(domain.LoadAssembly(unsafeAssembly));
		}

		[Fact]
		public void AModWhoseAssemblyIsRefusedEndsWithSecurityError()
		{
			ModHost host;
			// One refused assembly fails the whole mod: it does not load, has no ScriptDomain, and
			// even TestMod's scripts do not start.
			Assert.Equal(ModLoadError.SecurityError, Load(ModFolder.WriteScripted(root, "TestMod", "UnsafeMod"), out host).ErrorStatus);
			Assert.False(host.IsModLoaded);
			Assert.Null(host.ScriptDomain);
			Assert.Null(Script("CountingScript"));
		}

		[Fact]
		public void BroadcastsReachEveryScriptThatDeclaresTheMethod()
		{
			ModHost failed;
			// Core 2.0.1 is above the current version, so this mod fails before the good one
			// loads.
			Assert.Equal(ModLoadError.UModVersionIncompatibility, Load(ModFolder.Write(root, ModFolder.Info("Newer", core: "2.0.1"), ModFolder.Assets()), out failed).ErrorStatus);
			LoadOrFail(ModFolder.WriteScripted(root));
			dynamic script = Script("CountingScript"), behaviour = Script("CountingBehaviour");

			// Ping with no arguments leaves an empty array on both scripts.
			Mod.BroadcastMessage("Ping");
			Assert.Empty((object[])script.message);
			Assert.Empty((object[])behaviour.message);
			Mod.BroadcastMessage("Ping", "one");
			Assert.Equal(new object[] { "one" }, (object[])script.message);
			Mod.BroadcastMessage("Ping", 1, 2);
			Assert.Equal(new object[] { 1, 2 }, (object[])script.message);
			// CountingBehaviour's array stays empty after the broadcasts that carry arguments.
			Assert.Empty((object[])behaviour.message);

			// A ModWatcher on a game object forwards its broadcast to the mod scripts too.
			new GameObject("Game").AddComponent<ModWatcher>().BroadcastModMessage("Ping", 5);
			Assert.Equal(new object[] { 5 }, (object[])script.message);
		}

		[Fact]
		public void AModObjectRelinksItsScriptWithItsSavedFields()
		{
			ModHost host = LoadOrFail(ModFolder.WriteScripted(root));
			Assembly modAssembly = host.ScriptDomain.Assemblies[0].RawAssembly;
			Material material = new Material();

			// Built in the editor as the build tool builds a mod object
			Application.isPlaying = false;
			TypeReference.onLinkAssembly = type => type.Assembly;
			ModIdentity.CreateMasterIdentity(ModFolder.Name, "1.0.0", ModFolder.Identifier);
			GameObject prefab = new GameObject("Crate");
			ModObjectIdentity.AssociateObject(prefab);
			MonoBehaviour component = (MonoBehaviour)prefab.AddComponent(modAssembly.GetType("TestMod.LinkedScript"));
			dynamic script = component;
			script.count = 7;
			script.label = "crate";
			// Mood exists only in the mod assembly, so its value is parsed from that type and set
			// by reflection.
			component.GetType().GetField("mood").SetValue(component, Enum.Parse(modAssembly.GetType("TestMod.Mood"), "Angry"));
			script.weights = new[] { 0.5f, 2f };
			script.material = material;
			dynamic stats = Activator.CreateInstance(modAssembly.GetType("TestMod.Stats"));
			stats.health = 40;
			stats.title = "sturdy";
			script.stats = stats;
			dynamic squad = Array.CreateInstance(stats.GetType(), 2);
			squad[0] = Activator.CreateInstance(stats.GetType());
			script.squad = squad;
			dynamic icon = Activator.CreateInstance(component.GetType().GetField("icon").FieldType);
			((object)icon).GetType().GetField("prefab", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(icon, host.Assets.Load<TextAsset>("stone"));
			script.icon = icon;
			// Saves the component's fields into a link, then removes the component, leaving the
			// prefab with the saved data.
			LinkBehaviour.CreateLink(component, false).Serialize(component);
			UnityEngine.Object.Destroy(component);
			Frames(1);
			Application.isPlaying = true;

			// Instantiating while playing, plus one frame, rebuilds the script as a new component
			// from the saved fields.
			GameObject crate = UnityEngine.Object.Instantiate(prefab);
			Frames(1);
			dynamic relinked = crate.GetComponent<ModScriptBehaviour>();
			Assert.NotSame(component, relinked);
			Assert.Equal(7, (int)relinked.count);
			Assert.Equal("crate", (string)relinked.label);
			Assert.Equal("Angry", relinked.mood.ToString());
			Assert.Equal(new[] { 0.5f, 2f }, (float[])relinked.weights);
			// Engine objects come back as the same reference, while a nested Stats comes back as a
			// new object with equal values.
			Assert.Same(material, relinked.material);
			Assert.NotSame(stats, relinked.stats);
			Assert.Equal(40, (int)relinked.stats.health);
			Assert.Equal("sturdy", (string)relinked.stats.title);
			Assert.Null(relinked.stats.next);
			Assert.Equal(2, relinked.squad.Length);
			// Array length and null elements survive the round trip.
			Assert.Null(relinked.squad[1]);
			Assert.Equal("stone(Clone)", ((TextAsset)relinked.icon.Instantiate()).name);
			Assert.NotNull(((ModScriptBehaviour)relinked).ModHost);
			// The link component is not left on the clone.
			Assert.Null(crate.GetComponent<LinkBehaviour>());
		}
	}
}
