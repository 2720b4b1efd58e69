/*
 * Holds an obsolete, internal beta-status enum and an empty beta validation method.
 */
using System;

namespace UMod
{
    [Obsolete("uMod 2.0 is no longer in beta")]
    internal static class ModBeta
    {
        public enum ModBetaStatus
        {
            Disabled,
            ConnectionFailure,
            Active
        }

        internal static void ValidateBetaEnvironment()
        {
        }
    }
}
