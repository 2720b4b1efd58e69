/*
 * Immutable snapshot of mod load or download progress, holding a status, a progress fraction and a
 * download speed. ModDirectory's install routine creates one for each download progress callback
 * with the DownloadingInProgress status. IsLoaded and IsDownloading test the status, and ToString
 * renders a summary that depends on the status.
 */
using System;
using UMod.Download;
using System.Text;

namespace UMod
{
    /// <summary>
    /// Contains mod loading status information
    /// </summary>
    public sealed class ModLoadProgressArgs
    {
        #region Data Members
        /// <summary>
        /// The download speed (if this instance is a result of a download event)
        /// </summary>
        public DownloadSpeed Speed { get; } = DownloadSpeed.zero;
        #endregion
        #region Constructors
        /// <summary>
        /// Progress is a fraction that ToString turns into a percentage. A null speed is replaced
        /// by DownloadSpeed.zero, matching the property's default.
        /// </summary>
        internal ModLoadProgressArgs(ModLoadStatus status, float progress = 0f, DownloadSpeed speed = null)
        {
            Status = status;
            Progress = progress;
            Speed = speed == null ? DownloadSpeed.zero : speed;
        }
        #endregion

        public bool IsLoaded { get { return Status == ModLoadStatus.LoadingComplete; } }
        public bool IsDownloading { get { return Status == ModLoadStatus.DownloadingInProgress; } }
        /// <summary>
        /// The current load status
        /// </summary>
        public ModLoadStatus Status { get; }
        /// <summary>
        /// The current load progress
        /// </summary>
        public float Progress { get; }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder(this.GetType().Name);
            builder.Append("(");
            switch (Status)
            {
                case ModLoadStatus.DownloadingInProgress:
                    builder.Append("Downloading: ");
                    // Progress is scaled by 100, so 0.5 prints as 50 and the text reads
                    // Downloading: 50% @ followed by the speed's string form.
                    builder.Append(Progress * 100f);
                    builder.Append("% @ ");
                    builder.Append(Speed);
                    break;

                case ModLoadStatus.LoadingInProgress:
                    builder.Append("Loading: ");
                    builder.Append(Progress * 100f);
                    builder.Append("%");
                    break;

                case ModLoadStatus.LoadingComplete:
                    builder.Append("Loading Complete!");
                    break;

                case ModLoadStatus.NotLoaded:
                    builder.Append("Idle");
                    break;
            }

            // A status with no case above appends nothing, which gives ModLoadProgressArgs().
            builder.Append(")");
            return builder.ToString();
        }
    }
}
