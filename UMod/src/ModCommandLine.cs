using System;
using System.Collections.Generic;
using System.Text;
using UMod.Exceptions;
using UMod.Settings;
using UMod.Shared;
using UnityEngine;

namespace UMod
{
    /// <summary>
    /// Provides methods relating to the command line
    /// </summary>
    public static class ModCommandLine
    {
        /// <summary>
        /// Gets any usable paths with this platform's console command
        /// </summary>
        public static bool HasMods
        {
            get
            {
                // Every getter parses only when nothing was parsed yet, so reading a property
                // does not raise OnModCommandLine again.
                if (!preparsed)
                    Parse();
                return paths.Length > 0;
            }
        }

        /// <summary>
        /// Gets the first path of this platform's console command
        /// </summary>
        public static ModPath SingleMod
        {
            get
            {
                if (!preparsed)
                    Parse();
                if (paths.Length == 0)
                {
                    return null;
                }

                return paths[0];
            }
        }

        /// <summary>
        /// Gets all paths of this platform's console command
        /// </summary>
        public static IEnumerable<ModPath> AllMods
        {
            get
            {
                if (!preparsed)
                    Parse();
                foreach (ModPath path in paths)
                {
                    yield return path;
                }
            }
        }

        /// <summary>
        /// Event called when ModPath are parsed from the command line
        /// </summary>
        public static event Action<ModPath> OnModCommandLine;

        private const string rawIdentifier = "%PATH%";

        /// <summary>
        /// Obtains console mods paths based on the token and raw arguments given
        /// </summary>
        public static void Parse()
        {
            // Later calls do not read the command line again; they only raise the event again for
            // the paths already stored.
            if (preparsed)
            {
                InvokeAll();
                return;
            }

            string cmdLine = GetEnvironmentString(true);

            ParseString(cmdLine);

            preparsed = true;
        }

        /// <summary>
        /// Parses the command line from the given string
        /// </summary>
        public static void ParseString(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return;
            }

            // The %PATH% placeholder is removed from the configured token. For example, "-mod
            // %PATH%" becomes "-mod ", and that is what gets searched for.
            string token = ModSettings<UModSettings>.Active.commandLineToken.Replace(rawIdentifier, "");

            List<string> input_paths = new List<string>();

            // Every occurrence of the token adds one path. "-mod a -mod b" gives two paths, "a"
            // and "b".
            IEnumerable<int> index_positions = FindAllPositions(input, token);
            foreach (int index in index_positions)
            {
                // Takes the text after the token, skips leading spaces, and keeps the first
                // space-separated word. Paths that contain spaces are cut short.
                string value = ParseCommand(input.Remove(0, index + token.Length).TrimStart());
                input_paths.Add(value);
            }

            // Replaces any earlier paths completely, so calling this directly overrides the real
            // command line.
            paths = new ModPath[input_paths.Count];
            for (int i = 0; i < input_paths.Count; i++)
            {
                paths[i] = new ModPath(input_paths[i]);
            }

            InvokeAll();
        }

        /// <summary>
        /// Obtain the current application's execution command line as a string
        /// </summary>
        /// <param name="skipExecutionPath">Returns if the string should exclude the initial execution path</param>
        /// <returns>The current C# execution command line as a string</returns>
        public static string GetEnvironmentString(bool skipExecutionPath = true)
        {
            string[] cmdargs = Environment.GetCommandLineArgs();

            if (skipExecutionPath)
            {
                // Index 0 is the executable path, so it is dropped. Each argument then gets a
                // trailing space; "a b" becomes "a b ".
                ArrayUtility.RemoveAt(ref cmdargs, 0);
            }

            StringBuilder output = new StringBuilder();
            foreach (string cmdarg in cmdargs)
            {
                output.Append(cmdarg);
                output.Append(" ");
            }

            return output.ToString();
        }

        private static string ParseCommand(string input)
        {
            string[] loaders = input.Split(new char[] { ' ' });

            // Split always returns at least one element, so this branch cannot run. Text with
            // nothing after it gives an empty path string instead.
            if (loaders.Length == 0)
            {
                throw new ModFormatException("Expected a mod path in command line but nothing was found");
            }

            return loaders[0].Trim();
        }

        private static IEnumerable<int> FindAllPositions(string input, string search)
        {
            for (int i = 0; i < input.Length; i++)
            {
                // The loop's i++ moves the search one character past each match, so overlapping
                // matches are still found.
                i = input.IndexOf(search, i);

                if (i == -1)
                {
                    break;
                }

                yield return i;
            }
        }

        private static void InvokeAll()
        {
            foreach (ModPath path in paths)
            {
                ModEvent.Invoke(OnModCommandLine, path);
            }
        }

        /// <summary>
        /// Starts empty, so the getters and InvokeAll work safely before any parse.
        /// </summary>
        private static ModPath[] paths = new ModPath[0];

        private static bool preparsed = false;
    }
}
