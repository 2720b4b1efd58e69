/*
 * Keeps the most recent runtime errors in two bounded queues and notifies a subscriber of each one
 * as it arrives. PushError is the single intake used by RuntimeError: it stores, trims, raises
 * onErrorRecieved and then logs.
 */
using System;
using System.Collections.Generic;

namespace UMod.Debugging
{
    public static class RuntimeErrorFeed
    {
        public static IEnumerable<RuntimeError> Errors
        {
            get
            {
                return errors;
            }
        }

        public static IEnumerable<RuntimeError> NewErrors
        {
            get
            {
                return newErrors;
            }
        }

        /// <summary>
        /// Fires every time an error is recieved
        /// These errors are not emitted from Unity internal code, or third party DLL's
        /// </summary>
        public static Action<RuntimeError> onErrorRecieved;

        internal static void PushError(RuntimeError error)
        {
            errors.Enqueue(error);
            newErrors.Enqueue(error);
            // Each queue holds at most maxErrorMemory entries, so the 33rd push drops the oldest
            // and 32 remain.
            if (errors.Count > maxErrorMemory)
                errors.Dequeue();
            if (newErrors.Count > maxErrorMemory)
                newErrors.Dequeue();
            // The subscriber runs before the console log, so an exception it throws stops the
            // error from being logged.
            if(onErrorRecieved != null)
                onErrorRecieved(error);
            error.LogConsole();
        }

        internal static void EnterModHostRegion(IModInfo mod)
        {
            modString = string.Format("[{0}, {1}]: ", mod.ModName, mod.ModVersion);
        }

        private static readonly int maxErrorMemory = 32;
        private static readonly Queue<RuntimeError> errors = new Queue<RuntimeError>();
        private static readonly Queue<RuntimeError> newErrors = new Queue<RuntimeError>();
        private static string modString = "";
    }
}
