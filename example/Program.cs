// Plays the game's part: takes mods from the command line (-mod <folder or URL>), runs frames until each
// has loaded, shows what loaded, sends the mods a message, then unloads them all.
using System;
using System.Threading;
using UMod;
using UnityEngine;

public static class Program
{
	public static int Main()
	{
		int completed = 0;
		Mod.OnModLoadComplete += (host, result) =>
		{
			completed++;
			Console.WriteLine(result);
			if (result.IsLoaded)
				Console.WriteLine("Assets: " + string.Join(", ", host.Assets.FindAllNames()));
			else
				host.UnloadMod(true);
		};

		Mod.Initialize(true);
		int hosts = ModHost.AllModHosts.Length;
		if (hosts == 0)
		{
			Console.WriteLine("Usage: Example -mod <mod folder or URL> [-mod ...]");
			return 1;
		}

		for (int frame = 0; frame < 3000 && completed < hosts; frame++)
		{
			EngineLoop.AdvanceFrame();
			Thread.Sleep(1);
		}

		Mod.BroadcastMessage("OnGameMessage", "Hello from the game");
		for (int frame = 0; frame < 3; frame++)
			EngineLoop.AdvanceFrame();

		Console.WriteLine("Mods running: " + Mod.RunningModCount);
		Mod.UnloadAllMods();
		EngineLoop.AdvanceFrame();
		Console.WriteLine("Unloaded, mods running: " + Mod.RunningModCount);
		return 0;
	}
}
