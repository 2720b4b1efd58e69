using System;
using System.IO;
using UMod.Download;
using UMod.Exceptions;
using System.Collections.Generic;
using UMod.Shared;

namespace UMod
{
    /// <summary>
    /// Manages the storage of installed mods
    /// </summary>
    public static class ModDirectory
    {
        /// <summary>
        /// Empty until assigned, so every directory operation throws until the host sets an
        /// absolute path.
        /// </summary>
        private static string directoryLocation = "";

        public static string DirectoryLocation
        {
            get
            {
                return directoryLocation;
            }

            set
            {
                // Relative paths are rejected so the location never depends on the process's
                // working directory.
                if (string.IsNullOrEmpty(value) || !Path.IsPathRooted(value))
                {
                    throw new InvalidModDirectoryException("The path must be an absolute path");
                }

                directoryLocation = value;
            }
        }

        /// <summary>
        /// Swallows every exception from validation, so any failure reads as "not set up" rather
        /// than propagating.
        /// </summary>
        public static bool IsSetup
        {
            get
            {
                try
                {
                    ValidateDirectory();
                    return true;
                }
                catch { return false; }
            }
        }

        /// <summary>
        /// Counts every subfolder, including ones without a descriptor file, so this can be true
        /// while GetModNames yields nothing.
        /// </summary>
        public static bool HasMods
        {
            get
            {
                ValidateDirectory();
                DirectoryInfo directory = new DirectoryInfo(DirectoryLocation);
                return (directory.GetDirectories().Length > 0);
            }
        }
        
        /// <summary>
        /// Event that is fired when a mod is successfully installed
        /// </summary>
        public static event Action<ModPath> OnModInstalled;

        /// <summary>
        /// Event that is fired when a mod failes to successfully install
        /// </summary>
        public static event Action<ModPath> OnModInstallFailed;

        /// <summary>
        /// Indicates the installation progress of a mod
        /// </summary>
        public static event Action<ModLoadProgressArgs> OnModInstallProgress;

        /// <summary>
        /// Determines whether the specified mod exists
        /// </summary>
        /// <param name="name">The name of the mod to search for</param>
        /// <param name="version">The target revision</param>
        public static bool IsModInstalled(string name, string version = "")
        {
            // Folder existence alone does not count; GetMod must also read a descriptor for the
            // mod to be installed.
            ValidateDirectory();

            if (string.IsNullOrEmpty(version))
            {
                return (GetMod(name) != null);
            }
            else
            {
                IModInfo mod = GetMod(name);
                if (mod == null) { return false; }
                // Versions are compared as exact strings, so "1.0" and "1.0.0" differ.
                return mod.ModVersion == version;
            }
        }

        /// <summary>
        /// Determines whether the specified mod exists
        /// </summary>
        /// <param name="identifier">The identifier associated with the mod</param>
        /// <param name="version">The target revision</param>
        public static bool IsModInstalled(byte[] identifier, string version = "")
        {
            ValidateDirectory();
            return IsModInstalled(new ModIdentifier(identifier), version);
        }

        /// <summary>
        /// Determines whether the specified mod exists
        /// </summary>
        /// <param name="identifier">The identifier of the mod to search for</param>
        /// <param name="version">The target revision</param>
        public static bool IsModInstalled(ModIdentifier identifier, string version = "")
        {
            ValidateDirectory();
            // Each call reads every installed mod's descriptor, so the cost grows with the number
            // of mods.
            foreach (IModInfo mod in GetMods())
            {
                if (mod.GetModUniqueIdentifier() == identifier)
                {
					if (!string.IsNullOrEmpty(version))
					{
						// A mod with a matching identifier but another version does not end the
						// search, in case another folder holds the wanted version.
						if (mod.ModVersion == version) { return true; }
						else { continue; }
					}
					else { return true; }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns null instead of throwing when the folder is missing, the path is not valid, or
        /// the descriptor cannot be downloaded.
        /// </summary>
        public static IModInfo GetMod(string name)
        {
            ValidateDirectory();
            ModPath path;
            try { path = GetModPath(name); }
            catch (InvalidModPathException) { return null; }

            if (path == null) { return null; }
            if (!path.IsValid) { return null; }

            DownloadManager manager = new DownloadManager();
            // Runs the download to completion before Result is read; reading it earlier would see
            // no data.
            ModRoutine.StartSequential(manager.WaitForDownload(path.ModUri));
            if (manager.Result == null) { return null; }

            using (var reader = new BinaryReader(new MemoryStream(manager.Result)))
            {
                return new ModInfo(reader);
            }
        }

        /// <summary>
        /// Gets all the valid mods in the uMod directory
        /// </summary>
        public static IEnumerable<string> GetModNames()
        {
            ValidateDirectory();
            DirectoryInfo directory = new DirectoryInfo(DirectoryLocation);
            foreach (DirectoryInfo mod in directory.GetDirectories())
            {
                // A folder counts only when it holds the descriptor file named by ModFiles for
                // that folder name.
                if (IsValidMod(mod.Name)) { yield return mod.Name; }
            }
        }

        /// <summary>
        /// Geta all the valid mods in the uMod directory
        /// </summary>
        public static IEnumerable<ModPath> GetModPaths()
        {
            ValidateDirectory();
            foreach (string name in GetModNames())
            {
				// GetModPath throws when the folder is missing, so a folder deleted during
				// enumeration raises here.
				ModPath path = GetModPath(name);
                if (path != null) { yield return path; }
            }
        }

        /// <summary>
        /// Gets all the valid mods in the uMod directory
        /// </summary>
        public static IEnumerable<IModInfo> GetMods()
        {
            ValidateDirectory();
            foreach (string name in GetModNames())
            {
                IModInfo mod = GetMod(name);
                if (mod != null) { yield return mod; }
            }
        }

        /// <summary>
        /// Gets the <see cref="ModPath"/> of the specified mod
        /// </summary>
        /// <param name="name">The name of the mod to search for</param>
        /// <exception cref="InvalidModPathException"></exception>
        public static ModPath GetModPath(string name)
        {
            ValidateDirectory();
            // The name is combined as given, so a rooted name replaces the directory location.
            string path = Path.Combine(DirectoryLocation, name);

            if (!Directory.Exists(path))
            { throw new InvalidModPathException("The path specified does not point to a valid mod"); }
            return new ModPath(path);
        }

        /// <summary>
        /// Installs the specified mod to the mod directory
        /// </summary>
        /// <param name="pathToMod">A path to the mod file to be install</param>
        /// <exception cref="InvalidOperationException"></exception>
        /// <exception cref="InvalidModPathException"></exception>
        public static void InstallMod(string pathToMod)
        {
            ValidateDirectory();
            // The duplicate check uses the file name of the source path, while the folder is later
            // created from ModPath.ModName.
            if (IsModInstalled(Path.GetFileName(pathToMod)))
            { throw new InvalidOperationException("The mod you want to install already exists in the mod directory"); }
            ModPath path = new ModPath(pathToMod);
            if (!path.IsValid) 
            { throw new InvalidModPathException("The install path does not point to a valid mod"); }

            // Installation continues asynchronously; success or failure is reported only through
            // OnModInstalled and OnModInstallFailed.
            ModRoutine.startCoroutine(InstallRoutine(path));
        }

        /// <summary>
        /// Returns null instead of throwing when the mod directory is invalid, so the install
        /// routine can report the failure as an event.
        /// </summary>
        private static DirectoryInfo CreateModDirectory(string name)
        {
            try
            {
                ValidateDirectory();
            }
            catch(InvalidModDirectoryException)
            {
                return null;
            }

            // CreateDirectory succeeds when the folder already exists, so a reinstall writes into
            // the same folder.
            return Directory.CreateDirectory(Path.Combine(DirectoryLocation, name));
        }

        /// <summary>
        /// Both files are downloaded and parsed into memory before anything is written. A missing
        /// file therefore leaves no folder behind, but files that fail to parse after the folder is
        /// created leave an empty one.
        /// </summary>
        private static System.Collections.IEnumerator InstallRoutine(ModPath path)
        {
            DownloadManager manager = new DownloadManager();
            byte[] resourceFileBytes = null;
            // Covers both downloads, so progress reaches 100% once for each file instead of once
            // in total.
            manager.OnDownloadProgress += (progress, speed) =>
            {
                ModEvent.Invoke(OnModInstallProgress, new ModLoadProgressArgs(ModLoadStatus.DownloadingInProgress, progress, speed));
            };

            yield return ModRoutine.startCoroutine(manager.WaitForDownload(path.ModUri));
            byte[] modFileBytes = manager.Result;
            if (modFileBytes == null)
            {
                Log.Error(typeof(ModDirectory), "Failed to install the specified mod because the mod descriptor file is missing");
                ModEvent.Invoke(OnModInstallFailed, path);
                yield break;
            }

            // The same manager is reused, so Result now holds the resource file rather than the
            // descriptor.
            yield return ModRoutine.startCoroutine(manager.WaitForDownload(path.ModDataUri));
            resourceFileBytes = manager.Result;
            if (resourceFileBytes == null)
            {
                Log.Error(typeof(ModDirectory), "Failed to install the specified mod because the mod resource file is missing");
                ModEvent.Invoke(OnModInstallFailed, path);
                yield break;
            }

            DirectoryInfo directory = CreateModDirectory(path.ModName);
            if (directory == null)
            {
                Log.Error(typeof(ModDirectory), "Failed to install the specified mod because the install directory could not be created");
                ModEvent.Invoke(OnModInstallFailed, path);
                yield break;
            }

            ModInfo descriptor = null;
            ModResources resource = null;

            try
            {
                using (BinaryReader reader = new BinaryReader(new MemoryStream(modFileBytes)))
                {
                    descriptor = new ModInfo(reader);
                }

                using (BinaryReader reader = new BinaryReader(new MemoryStream(resourceFileBytes)))
                {
                    resource = new ModResources(reader);
                }
            }
            catch (Exception)
            {
                Log.Error(typeof(ModDirectory), "Failed to install the specified mod because its files are not valid mod files");
                ModEvent.Invoke(OnModInstallFailed, path);
                yield break;
            }

            string descriptorName = ModFiles.GetFileForMod(path.ModName);
            // Create truncates, so no trailing bytes of a longer existing file are kept.
            using (BinaryWriter writer = new BinaryWriter(File.Create(Path.Combine(directory.FullName, descriptorName))))
            {
                descriptor.Serialize(writer);
            }

            string dataName = ModFiles.GetDataFileForMod(path.ModName);
            using (BinaryWriter writer = new BinaryWriter(File.Create(Path.Combine(directory.FullName, dataName))))
            {
                resource.Serialize(writer);
            }

            // Fired only after both files have been written.
            ModEvent.Invoke(OnModInstalled, path);
        }

        private static bool IsValidMod(string name)
        {
            string path = Path.Combine(DirectoryLocation, name);
            string descName = ModFiles.GetFileForMod(name);
            string filepath = Path.Combine(path, descName);

            // The folder is checked before the file so a missing folder returns false directly.
            if (!Directory.Exists(path)) { return false; }
            return File.Exists(filepath);
        }

        private static void ValidateDirectory()
        {
            // Runs before almost every public member, so an unset or deleted directory throws
            // InvalidModDirectoryException.
            if (string.IsNullOrEmpty(DirectoryLocation))
            { throw new InvalidModDirectoryException("The mod directory has not been initialized, Make sure you set the directory using the 'DirectoryLocation' property"); }
            if (!Directory.Exists(DirectoryLocation))
            { throw new InvalidModDirectoryException("The specified mod directory does not exist"); }
        }
    }
}
