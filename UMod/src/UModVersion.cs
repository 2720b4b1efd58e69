using UMod.Shared;

namespace UMod
{
    /// <summary>
    /// The core version of this runtime; mods built with this version or a lower one are accepted
    /// </summary>
    public sealed class UModVersion : ModVersion<UModVersion>
    {
        public override int MajorVersion { get { return 2; } }
        public override int MinorVersion { get { return 0; } }
        public override int RevisionVersion { get { return 0; } }
    }
}
