/*
 * Immutable result of a mod load. Each constructor takes a ModLoadError, looks up its readable
 * message through ModStatus and may also store the elapsed time; IsLoaded and ToString work from
 * the error alone.
 */
using System;
using System.Text;

namespace UMod
{
    /// <summary>
    /// Contains mod load results
    /// </summary>
    public sealed class ModLoadCompleteArgs
    {
        #region Data Members
        public string ErrorMessage { get; } = "";
        /// <summary>
        /// Stays at TimeSpan.MinValue when the single-argument constructor is used, which marks
        /// that no elapsed time was supplied.
        /// </summary>
        public TimeSpan ElapsedLoadTime { get; } = TimeSpan.MinValue;
        #endregion
        #region Constructors
        internal ModLoadCompleteArgs(ModLoadError error)
        {
            ErrorStatus = error;
            // The message is an empty string when ModStatus has no entry for the error.
            ErrorMessage = ModStatus.GetMessageForStatus(error);
        }

        internal ModLoadCompleteArgs(ModLoadError error, TimeSpan elapsed)
        {
            ErrorStatus = error;
            ErrorMessage = ModStatus.GetMessageForStatus(error);
            ElapsedLoadTime = elapsed;
        }
        #endregion

        public bool IsLoaded { get { return ErrorStatus == ModLoadError.NoError; } }
        /// <summary>
        /// Any error that may have occurred while loading
        /// </summary>
        public ModLoadError ErrorStatus { get; }

        public override string ToString()
        {
            // The class is sealed, so the prefix is always ModLoadCompleteArgs; a failure renders
            // as ModLoadCompleteArgs(Load failed: <message>).
            StringBuilder builder = new StringBuilder(this.GetType().Name);
            builder.Append("(");
            if (ErrorStatus == ModLoadError.NoError)
            {
                builder.Append("Loaded successfully!");
            }
            else
            {
                builder.Append("Load failed: ");
                builder.Append(ErrorMessage);
            }

            builder.Append(")");
            return builder.ToString();
        }
    }
}
