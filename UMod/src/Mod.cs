using System;
using System.Collections.Generic;
using UMod.Exceptions;
using UMod.Interface;
using UMod.Settings;
using UMod.Shared;
using UnityEngine;

namespace UMod
{
    public static class Mod
    {
        /// <summary>
        /// Returns true if this is a trial version of uMod.
        /// </summary>
        public static bool IsTrialVersion => false;

        /// <summary>
        /// Returns true if this platform is supported by uMod.
        /// </summary>
        public static bool IsPlatformSupported
        {
            get
            {
                return ModPlatform.CurrentPlatformSupported();
            }
        }

        /// <summary>
        /// Returns true if any mod is currently loaded.
        /// </summary>
        public static bool IsRunningMods
        {
            get
            {
                // Every call searches the scene for hosts, so it costs more with each host
                // present.
                ModHost[] hosts = UnityEngine.Object.FindObjectsOfType<ModHost>();
                foreach (ModHost host in hosts)
                {
                    if (host.IsModLoaded)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Returns the total number of mods currently loaded.
        /// </summary>
        public static int RunningModCount
        {
            // Counts only hosts whose mod is loaded. With three hosts of which one has finished
            // loading, the result is 1.
            get
            {
                ModHost[] hosts = UnityEngine.Object.FindObjectsOfType<ModHost>();
                int result = 0;
                foreach (ModHost host in hosts)
                {
                    if (host.IsModLoaded)
                    {
                        result++;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Event is raised when a ModHost completes loading a mod file.
        /// </summary>
        /// <remarks>
        /// Operations relying on external resources, such as asset bundles, the mod script, or interaction within the run scope
        /// should not be called until the mod has completed loading, as all of these have the potential to fail.
        ///
        /// For handling mod loading progress events, the corresponding variable is OnModLoadProgress.
        /// </remarks>
        public static event Action<ModHost, ModLoadCompleteArgs> OnModLoadComplete;

        /// <summary>
        /// Event called whenever a ModHost's progress on loading a mod changes.
        /// </summary>
        /// <remarks>
        /// For handling load complete events (failure or success), see OnModLoadComplete.
        /// </remarks>
        public static event Action<ModHost, ModLoadProgressArgs> OnModLoadProgress;

        /// <summary>
        /// Initialize uMod's API namespace.
        /// </summary>
        /// <param name="loadCommandLineMods">
        /// If set to true, uMod will automatically call `Mod.BatchLoadMods(ModCommandLine.AllMods)`
        /// after obtaining all the command line mods. Defaults to false.
        /// </param>
        public static void Initialize(bool loadCommandLineMods = false)
        {
            // The platform check comes before parsing the command line, so an unsupported platform
            // never reaches the command line.
            if (!IsPlatformSupported)
            {
                throw new ModNotSupportedException("The current platform is not supported");
            }

            ModCommandLine.Parse();

            if (loadCommandLineMods)
            {
                // BatchLoadMods is lazy, so the empty loop is what actually starts each load.
                // Without it, no command-line mod would load.
                foreach (ModHost host in BatchLoadMods(ModCommandLine.AllMods))
                {
                }
            }
        }

        /// <summary>
        /// Loads the mod at the specified path.
        /// </summary>
        /// <param name="path">The path to the mod</param>
        /// <returns>The new ModHost instance running this mod</returns>
        /// <remarks>
        /// Use this instance to determine when this mod is loaded using its events and provide
        /// any sort mod data. See ModHost's member documentation for more information
        /// </remarks>
        public static ModHost LoadMod(ModPath path)
        {
            ModHost host = ModHost.CreateNewHost();

            host.OnModLoadComplete += (ModLoadCompleteArgs args) => ModEvent.Invoke(OnModLoadComplete, host, args);
            host.OnModLoadProgress += (ModLoadProgressArgs args) => ModEvent.Invoke(OnModLoadProgress, host, args);

            host.LoadMod(path);

            return host;
        }

        /// <summary>
        /// Loads all mods in the default mods folder.
        /// </summary>
        /// <returns>An collection of all new ModHost instances loading each individual mod</returns>
        public static IEnumerable<ModHost> LoadAllMods()
        {
            // Without a set-up mods directory, this yields nothing and loads nothing.
            if (!ModDirectory.IsSetup)
            {
                yield break;
            }

            // Loading happens only as the result is enumerated. A caller that never iterates loads
            // no mods, and iterating twice loads every mod twice.
            IEnumerable<ModPath> mods = ModDirectory.GetModPaths();

            foreach (ModHost host in Mod.BatchLoadMods(mods))
            {
                yield return host;
            }
        }

        /// <summary>
        /// Loads any number of mod files.
        /// </summary>
        /// <param name="paths">The paths to all mods. Can be any collection but defaults to IEnumerable</param>
        /// <returns>An collection of all new ModHost instances loading each individual mod</returns>
        public static IEnumerable<ModHost> BatchLoadMods(IEnumerable<ModPath> paths)
        {
            // Each path gets a new host when it is reached, so duplicate paths give separate
            // hosts.
            foreach (ModPath path in paths)
            {
                ModHost host = Mod.LoadMod(path);

                yield return host;
            }
        }

        /// <summary>
        /// Unloads all mods.
        /// </summary>
        /// <param name="destroyHosts">If set to true, will destroy all ModHost components alongside this mod</param>
        public static void UnloadAllMods(bool destroyHosts = true)
        {
            // Destroying hosts while looping works only if AllModHosts hands back a collection
            // that the destruction does not alter.
            foreach (ModHost host in ModHost.AllModHosts)
            {
                host.UnloadMod(destroyHosts);
            }
        }

        /// <summary>
        /// Broadcasts a message which is then recieved by all mods script classes.
        /// </summary>
        /// <param name="methodName">The method name</param>
        /// <remarks>
        /// Similar to Unity's MonoBehaviour.BroadcastMessage method. The script class needs to
        /// derive from the ModBehaviour class in order to accept this message
        /// </remarks>
        public static void BroadcastMessage(string methodName)
        {
            foreach (ModHost host in ModHost.AllModHosts)
            {
                if (host.IsModLoaded)
                {
                    host.ScriptDomain.ExecutionContext.BroadcastMessage(methodName);
                }
            }
        }

        /// <summary>
        /// Broadcasts a message which is then recieved by all mods script classes.
        /// </summary>
        /// <param name="methodName">The method name</param>
        /// <remarks>
        /// Similar to Unity's MonoBehaviour.BroadcastMessage method. The script class needs to
        /// derive from the ModBehaviour class in order to accept this message
        /// </remarks>
        public static void BroadcastMessage(string methodName, object arg)
        {
            foreach (ModHost host in ModHost.AllModHosts)
            {
                // The single argument is wrapped in an array, so a null arg is delivered as one
                // null argument rather than as no arguments.
                if (host.IsModLoaded)
                {
                    host.ScriptDomain.ExecutionContext.BroadcastMessage(methodName, new object[] { arg });
                }
            }
        }

        /// <summary>
        /// Broadcasts a message which is then recieved by all mods script classes.
        /// </summary>
        /// <param name="methodName">The method name</param>
        /// <remarks>
        /// Similar to Unity's MonoBehaviour.BroadcastMessage method. The script class needs to
        /// derive from the ModBehaviour class in order to accept this message
        /// </remarks>
        public static void BroadcastMessage(string methodName, params object[] args)
        {
            foreach (ModHost host in ModHost.AllModHosts)
            {
                if (host.IsModLoaded)
                {
                    host.ScriptDomain.ExecutionContext.BroadcastMessage(methodName, args);
                }
            }
        }

        internal static void VirtualMessage(ModInherit inheritClass, string methodName)
        {
        }

        internal static void VirtualMessage(ModInherit inheritClass, string methodName, object arg)
        {
        }

        internal static void VirtualMessage(ModInherit inheritClass, string methodName, params object[] args)
        {
        }
    }
}
