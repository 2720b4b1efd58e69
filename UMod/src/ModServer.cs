using System.Collections.Generic;
using UMod.Exceptions;

namespace UMod
{
    /// <summary>
    /// Manages access to mods on a mod server
    /// </summary>
    internal static class ModServer
    {
        /// <summary>
        /// Url has no validation except that it must be non-empty.
        /// </summary>
        private static string url = "";

        public static string Url
        {
            get
            {
                return url;
            }

            set
            {
                url = value;
            }
        }

        /// <summary>
        /// Any exception from validation means false, mirroring ModDirectory.IsSetup.
        /// </summary>
        public static bool IsSetup
        {
            get
            {
                try
                {
                    ValidateUrl();
                    return true;
                }
                catch { return false; }
            }
        }
        
        /// <summary>
        /// Determines whether the specified mod exists
        /// </summary>
        /// <param name="name">The name of the mod to search for</param>
        /// <param name="version">The target revision</param>
        public static bool IsModInstalled(string name, string version = "")
        {
            // Once the URL is set, every query here returns false or null regardless of the
            // arguments.
            ValidateUrl();

            return false;
        }

        public static IModInfo GetInstalledMod(string name)
        {
            ValidateUrl();
            return null;
        }

        /// <summary>
        /// Gets all the available mods on the server
        /// </summary>
        public static IEnumerable<string> GetInstalledModNames()
        {
            ValidateUrl();
            // Returns null rather than an empty sequence, so callers enumerating directly will
            // throw.
            return null;
        }

        /// <summary>
        /// Gets all the available mods on the server
        /// </summary>
        public static IEnumerable<IModInfo> GetInstalledMods()
        {
            ValidateUrl();
            return null;
        }

        /// <summary>
        /// Gets the <see cref="ModPath"/> of the specified mod
        /// </summary>
        /// <param name="name">The name of the mod to search for</param>
        public static ModPath GetModPath(string name)
        {
            ValidateUrl();
            return null;
        }

        /// <summary>
        /// Only validates the URL; nothing is downloaded.
        /// </summary>
        public static void DownloadAndInstall(string name)
        {
            ValidateUrl();
        }

        private static void ValidateUrl()
        {
            if (string.IsNullOrEmpty(url))
            { throw new InvalidModServerException("The mod server has not been initialized, Make sure you set the url using the 'Url' property"); }
        }
    }
}
