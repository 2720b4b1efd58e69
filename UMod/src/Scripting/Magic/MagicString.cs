namespace UMod.Scripting.Magic
{
    /// <summary>
    /// A text key to members of the game's scripts, linked afresh on every invoke since the game's
    /// scripts come and go
    /// </summary>
    internal sealed class MagicString : IMagic
    {
        /// <summary>
        /// Gets whether the last invoke linked the key to at least one script member
        /// </summary>
        public bool IsLinked
        {
            get;
            private set;
        }

        /// <summary>
        /// The key, as the user wrote it
        /// </summary>
        private readonly string input;

        /// <summary>
        /// Whether every matching script is linked, rather than the first
        /// </summary>
        private readonly bool broadcast;

        /// <summary>
        /// Constructs a key
        /// </summary>
        /// <param name="input">The key, such as "Object.Script.member"</param>
        /// <param name="broadcast">Links every matching script</param>
        public MagicString(string input, bool broadcast)
        {
            this.input = input;
            this.broadcast = broadcast;
        }

        /// <summary>
        /// Links the key and invokes each link; returns the last link's result, or null if nothing linked
        /// </summary>
        public object Invoke(MagicResolveType resolve = MagicResolveType.AutoDetect, params object[] args)
        {
            MagicLink[] links;
            IsLinked = MagicLinker.Get.TryLink(input, out links, broadcast);
            if (!IsLinked)
                return null;

            object result = null;
            foreach (MagicLink link in links)
                result = link.Invoke(resolve, args);
            return result;
        }

        /// <summary>
        /// Returns the key, by which the key's cache finds it
        /// </summary>
        public override string ToString()
        {
            return input;
        }
    }
}
