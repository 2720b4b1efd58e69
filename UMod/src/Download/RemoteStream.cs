/*
 * Downloads a URI through WebClient's asynchronous API and turns its callbacks into the stream
 * events. Progress arrives as the percentage scaled to 0..1 together with an averaged speed. The
 * download ends with one end event whose status is cancelled, remote failure or success.
 */
using System;
using System.Net;
using UMod.Shared;

namespace UMod.Download
{
	internal sealed class RemoteStream : IDownloadStream
	{
		public event Action<DownloadStatus, byte[]> OnDownloadEnd;
		public event Action<float, DownloadSpeed> OnDownloadProgress;

		long currentBytes = 0;
		int currentProgress = 0;

		readonly DownloadSpeedMeasure downloadSpeed = new DownloadSpeedMeasure();

		public void Download(Uri url)
		{
			using (var loader = new WebClient())
			{
				loader.DownloadProgressChanged += OnProgressChanged;
				loader.DownloadDataCompleted += OnDownloadComplete;

				loader.DownloadDataAsync(url);
			}
		}

		private void OnProgressChanged(object sender, DownloadProgressChangedEventArgs args)
		{
			currentProgress = args.ProgressPercentage;
			currentBytes = args.BytesReceived;

			// For example, 45 percent becomes 0.45; BytesReceived is cumulative, which is what the
			// speed measure expects.
			ModEvent.Invoke<float, DownloadSpeed>(OnDownloadProgress, currentProgress / 100f, downloadSpeed.MeasureAverage(currentBytes));
		}

		private void OnDownloadComplete(object sender, DownloadDataCompletedEventArgs args)
		{
			// Cancellation is checked before Error, so a cancelled download reports Cancelled
			// rather than RemoteFailure.
			if (args.Cancelled)
			{
				ModEvent.Invoke<DownloadStatus, byte[]>(OnDownloadEnd, DownloadStatus.Cancelled, null);
				return;
			}

			if (args.Error != null)
			{
				// The payload is null on failure; callers detect failure by checking for null.
				ModEvent.Invoke<DownloadStatus, byte[]>(OnDownloadEnd, DownloadStatus.RemoteFailure, null);
				Log.Error(this, args.Error);
				return;
			}

			ModEvent.Invoke<DownloadStatus, byte[]>(OnDownloadEnd, DownloadStatus.Success, args.Result);
		}
	}
}
