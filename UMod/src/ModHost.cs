using System;
using System.Collections;
using System.IO;
using System.Security;
using UMod.Debugging;
using UMod.Exceptions;
using UMod.Interface;
using UMod.Loader;
using UMod.Scripting;
using UMod.Shared;
using UnityEngine;

namespace UMod
{
    /// <summary>
    /// Loads one mod and runs it. The mod's assets, scripts and scenes are reached through its host.
    /// </summary>
    public sealed class ModHost : MonoBehaviour, IModHost
    {
        private ModContext context;
        private ScriptDomain scriptDomain;

        /// <summary>
        /// Event raised once a load ends, with its error when it failed
        /// </summary>
        public event Action<ModLoadCompleteArgs> OnModLoadComplete;

        /// <summary>
        /// Event raised whenever the progress of a load changes
        /// </summary>
        public event Action<ModLoadProgressArgs> OnModLoadProgress;

        /// <summary>
        /// Gets every host in the scene
        /// </summary>
        public static ModHost[] AllModHosts
        {
            get
            {
                return FindObjectsOfType<ModHost>();
            }
        }

        /// <summary>
        /// Returns true once the mod has loaded, until it is unloaded
        /// </summary>
        public bool IsModLoaded { get; private set; }

        /// <summary>
        /// Gets the script domain running the mod's scripts, null while no mod is loaded
        /// </summary>
        public ScriptDomain ScriptDomain
        {
            get
            {
                return scriptDomain;
            }
        }

        /// <summary>
        /// Gets the mod's assets, null while no mod is loaded
        /// </summary>
        public IModAssets Assets
        {
            get
            {
                return IsModLoaded ? context.Assets : null;
            }
        }

        /// <summary>
        /// Creates a host on a new object of its own
        /// </summary>
        public static ModHost CreateNewHost()
        {
            return new GameObject("ModHost").AddComponent<ModHost>();
        }

        /// <summary>
        /// Starts loading the mod at the specified path; OnModLoadComplete tells how it ended
        /// </summary>
        public void LoadMod(ModPath path)
        {
            if (path == null || !path.IsValid)
            {
                ModEvent.Invoke(OnModLoadComplete, new ModLoadCompleteArgs(ModLoadError.InvalidPath));
                return;
            }

            StartCoroutine(LoadRoutine(path));
        }

        /// <summary>
        /// Unloads the mod, and destroys the host when asked
        /// </summary>
        public void UnloadMod(bool destroyHost)
        {
            if (IsModLoaded)
            {
                ModBehaviour.InvokeModUnloadEvent(this);
                Shutdown();
            }

            if (destroyHost)
            {
                Destroy(gameObject);
            }
        }

        public void UnloadMod()
        {
            UnloadMod(true);
        }

        /// <summary>
        /// Destroys every object that carries this mod's identity
        /// </summary>
        public void DestroyModObjects()
        {
            if (!IsModLoaded)
            {
                return;
            }

            foreach (ModObjectIdentity identity in FindObjectsOfType<ModObjectIdentity>())
            {
                if (identity.ModIdentity == context.Identity)
                {
                    Destroy(identity.gameObject);
                }
            }
        }

        /// <summary>
        /// Loads the first scene of the mod's scene bundle
        /// </summary>
        public void LoadDefaultScene()
        {
            if (!IsModLoaded || context.Resources.Scenes == null)
            {
                Log.Warning(this, "The mod has no scene to load");
                return;
            }

            LoadScene(context.Resources.Scenes.GetAllScenePaths()[0]);
        }

        public void LoadScene(string name)
        {
            ModScene.RequestSceneChange(name);
        }

        private IEnumerator LoadRoutine(ModPath path)
        {
            DateTime start = DateTime.Now;
            ModLoadError error = ModLoadError.UnknownError;

            ModLoader loader = ModLoader.CreateLoader(gameObject, "ModLoader");
            loader.OnModLoadEnd += (ModLoadError result) => { error = result; };
            loader.OnModLoadProgress += (ModLoadStatus status) =>
            {
                ModEvent.Invoke(OnModLoadProgress, new ModLoadProgressArgs(status, loader.CurrentLoadingProgress, loader.CurrentLoadingSpeed));
            };

            yield return StartCoroutine(loader.Load(path));
            Destroy(loader.gameObject);

            if (error == ModLoadError.NoError)
            {
                error = StartMod(path, loader.ModInfo, loader.ModResources);
            }
            else if (loader.ModResources != null)
            {
                UnloadBundles(loader.ModResources);
            }

            ModEvent.Invoke(OnModLoadComplete, new ModLoadCompleteArgs(error, DateTime.Now - start));
        }

        /// <summary>
        /// Sets up the mod's context, then loads and activates the assemblies listed by the mod, in order
        /// </summary>
        private ModLoadError StartMod(ModPath path, ModInfo info, ModResources resources)
        {
            context = new ModContext(this, path);
            context.Identity = new ModIdentity(info.ModName, info.ModVersion, info.GetModUniqueIdentifier());
            context.Info = info;
            context.Resources = resources;

            try
            {
                context.InitializeAssets();
                scriptDomain = ScriptMasterDomain.CreateDomain(context);

                TextAsset listing = context.Assets.Load<TextAsset>(ModFiles.modAssemblyFile);
                if (listing != null)
                {
                    ModAssemblyFile assemblies = new ModAssemblyFile();
                    using (BinaryReader reader = new BinaryReader(new MemoryStream(listing.bytes)))
                    {
                        assemblies.Deserialize(reader);
                    }

                    foreach (string assemblyName in assemblies.RequiredAssemblies)
                    {
                        TextAsset assembly = context.Assets.Load<TextAsset>(assemblyName + ".bytes");
                        if (assembly == null)
                        {
                            throw new ModFormatException(string.Format("The mod assembly '{0}' is missing", assemblyName));
                        }

                        scriptDomain.LoadAndActivateAssembly(assembly.bytes);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Exception(e);
                Shutdown();
                return e is SecurityException ? ModLoadError.SecurityError : ModLoadError.InvalidMod;
            }

            IsModLoaded = true;
            RuntimeErrorFeed.EnterModHostRegion(info);
            ModBehaviour.InvokeModLoadEvent(this);
            return ModLoadError.NoError;
        }

        private void Shutdown()
        {
            ScriptMasterDomain.DestroyDomain(context.Identity);
            scriptDomain = null;
            context.Dispose();
            UnloadBundles(context.Resources);
            context = null;
            IsModLoaded = false;
        }

        private static void UnloadBundles(ModResources resources)
        {
            if (resources.Assets != null)
            {
                resources.Assets.Unload(true);
            }
            if (resources.Scenes != null)
            {
                resources.Scenes.Unload(true);
            }
        }
    }
}
