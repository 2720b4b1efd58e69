using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UMod.Exceptions;
using UMod.Shared;
using UnityEngine;
using Xunit;

namespace UMod.Tests
{
	// A game script that notices mods coming and going
	public class ModWatcher : ModBehaviour
	{
		public readonly List<string> seen = new List<string>();
		protected override void OnModLoaded(ModHost host) { seen.Add("loaded"); }
		protected override void OnModUnloaded(ModHost host) { seen.Add("unloaded"); }
	}

	public class LoadTests : EngineTest
	{
		[Fact]
		public void LoadsALocalModAndReportsOnHostAndMod()
		{
			ModWatcher watcher = new GameObject("Game").AddComponent<ModWatcher>();
			List<ModLoadProgressArgs> progress = new List<ModLoadProgressArgs>();
			List<ModLoadCompleteArgs> global = new List<ModLoadCompleteArgs>();
			Action<ModHost, ModLoadCompleteArgs> onComplete = (h, args) => global.Add(args);
			Mod.OnModLoadComplete += onComplete;
			Mod.OnModLoadProgress += (h, args) => progress.Add(args);
			try
			{
				ModHost host;
				ModLoadCompleteArgs result = Load(ModFolder.WriteScripted(root), out host);

				Assert.True(result.IsLoaded, result.ToString());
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
	}
}
