/*
 * Looks up readable text for load errors and load statuses, and converts download and bundle
 * outcomes into a ModLoadError. Two static read-only dictionaries hold the texts, and the two
 * GetMessageForStatus overloads read them. ModLoadCompleteArgs calls the error overload to fill
 * its ErrorMessage.
 */
using UMod.Download;
using System.Collections.Generic;

namespace UMod
{
    internal static class ModStatus
    {
        /// <summary>
        /// One message for each listed ModLoadError. The collection initializer calls Add, so a
        /// repeated key would throw when the type initializes.
        /// </summary>
        private static readonly Dictionary<ModLoadError, string> errorMessages = new Dictionary<ModLoadError, string>
        {
            { ModLoadError.NoError,                         "No error, Everyting is fine" },
            { ModLoadError.UnknownError,                    "An unknow error occurred, Check the log for any other errors"},
            { ModLoadError.LocalDownloadFailed,             "The host failed to download the mod from the local file system" },
            { ModLoadError.RemoteDownloadFailed,            "The host failed to download the mod from the remote server" },
            { ModLoadError.InvalidMod,                      "The specified mod could not be loaded because it is invalid or corrupt" },
            { ModLoadError.InvalidPath,                     "The specified path is invalid and does not point to a valid mod" },
            { ModLoadError.ModNotFound,                     "The specified path could not be found" },
            { ModLoadError.MissingResources,                "The mod package is incomplete and is missing the required resource file" },
            { ModLoadError.UModVersionIncompatibility,      "The host cannot load the specified mod because it was created with a newer version of the uMod build engine" },
            { ModLoadError.UnityVersionIncompatibility,     "The host cannot load the specified mod because it was created with a different Unity version" },
            { ModLoadError.SecurityError,                   "The specified mod because is breaches the security policy imposed by the host" },
        };

        /// <summary>
        /// Texts for the load statuses; only these four values have an entry.
        /// </summary>
        private static readonly Dictionary<ModLoadStatus, string> statusMessages = new Dictionary<ModLoadStatus, string>
        {
            { ModLoadStatus.NotLoaded,                      "No loading is occuringe" },
            { ModLoadStatus.DownloadingInProgress,          "Files are being downloaded from a remote server" },
            { ModLoadStatus.LoadingInProgress,              "The load request is in progress." },
            { ModLoadStatus.LoadingComplete,                "Loading has finished" },
        };

        public static string GetMessageForStatus(ModLoadError status)
        {
            // Compares each entry's key in turn. An error without an entry yields an empty string
            // rather than an exception.
            foreach (var mapping in errorMessages)
            {
                if(mapping.Key == status) { return mapping.Value; }
            }

            return "";
        }

        public static string GetMessageForStatus(ModLoadStatus status)
        {
            foreach (var mapping in statusMessages)
            {
                if(mapping.Key == status) { return mapping.Value; }
            }

            return "";
        }

        /// <summary>
        /// Translates a download outcome into a load error. For example, FileNotFound becomes
        /// InvalidPath and Cancelled is reported as UnknownError.
        /// </summary>
        public static ModLoadError GetDownloadError(DownloadStatus status)
        {
            switch (status)
            {
                case DownloadStatus.FileNotFound:   return ModLoadError.InvalidPath;
                case DownloadStatus.Success:        return ModLoadError.NoError;
                case DownloadStatus.LocalFailure:   return ModLoadError.LocalDownloadFailed;
                case DownloadStatus.RemoteFailure:  return ModLoadError.RemoteDownloadFailed;
                case DownloadStatus.Cancelled:      return ModLoadError.UnknownError;
            }

            // Any download status not listed in the switch falls through to NoError.
            return ModLoadError.NoError;
        }

        /// <summary>
        /// Maps Loaded to NoError and NotLoaded to InvalidMod.
        /// </summary>
        public static ModLoadError GetBundleError(Loader.BundleStatus status)
        {
            switch (status)
            {
                case Loader.BundleStatus.Loaded: return ModLoadError.NoError;
                case Loader.BundleStatus.NotLoaded:  return ModLoadError.InvalidMod;

            }

            // Any other bundle status also returns NoError.
            return ModLoadError.NoError;
        }
    }
}
