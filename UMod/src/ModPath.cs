using System;
using System.IO;
using UMod.Shared;

namespace UMod
{
    /// <summary>
    /// The location of a mod: a local folder, or the http(s) URL of the mod's folder. Either way the
    /// folder holds the mod's two files, named after the folder.
    /// </summary>
    public sealed class ModPath
    {
        private readonly Uri folder;
        private readonly ModPathError error;

        public ModPath(string path)
        {
            error = Validate(path, out folder);
            if (error == ModPathError.NoError)
            {
                ModName = Uri.UnescapeDataString(folder.Segments[folder.Segments.Length - 1].TrimEnd('/'));
            }
        }

        /// <summary>
        /// True for an http(s) URL, or for a local folder that exists
        /// </summary>
        public bool IsValid
        {
            get
            {
                return error == ModPathError.NoError && !string.IsNullOrEmpty(ModName);
            }
        }

        /// <summary>
        /// The name of the mod, which is the name of its folder
        /// </summary>
        public string ModName { get; } = "";

        /// <summary>
        /// The location of the mod's descriptor file
        /// </summary>
        public Uri ModUri
        {
            get
            {
                return new Uri(folder, Uri.EscapeDataString(ModFiles.GetFileForMod(ModName)));
            }
        }

        /// <summary>
        /// The location of the mod's resource file
        /// </summary>
        public Uri ModDataUri
        {
            get
            {
                return new Uri(folder, Uri.EscapeDataString(ModFiles.GetDataFileForMod(ModName)));
            }
        }

        private static ModPathError Validate(string path, out Uri folder)
        {
            folder = null;
            if (string.IsNullOrWhiteSpace(path))
            {
                return ModPathError.EmptyPath;
            }

            Uri remote;
            if (Uri.TryCreate(path, UriKind.Absolute, out remote) && (remote.Scheme == Uri.UriSchemeHttp || remote.Scheme == Uri.UriSchemeHttps))
            {
                folder = new Uri(remote.AbsoluteUri.TrimEnd('/') + "/");
                return ModPathError.NoError;
            }

            if (path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                return ModPathError.InvalidFormat;
            }

            string fullPath = Path.TrimEndingDirectorySeparator(Path.GetFullPath(path));
            if (!Directory.Exists(fullPath))
            {
                return ModPathError.InvalidDirectory;
            }

            folder = new Uri(fullPath + Path.DirectorySeparatorChar);
            return ModPathError.NoError;
        }
    }
}
