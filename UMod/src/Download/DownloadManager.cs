/*
 * Chooses a local-file or remote stream from the URI scheme, forwards that stream's progress and
 * completion events, and stores the final bytes and status for callers that check them after a
 * coroutine. Download clears the previous result and detaches any earlier stream before it starts.
 * WaitForDownload lets a coroutine wait until the completion handler sets the ready flag.
 */
using System;
using System.Collections;
using UMod.Shared;

namespace UMod.Download
{
	internal sealed class DownloadManager : IDownloadStream
	{
		public byte[] Result { get; private set; }
		public DownloadStatus ResultCode { get; private set; }

		public event Action<DownloadStatus, byte[]> OnDownloadEnd;
		public event Action<float, DownloadSpeed> OnDownloadProgress;

		private bool isResultReady = false;
		private IDownloadStream stream;

		public void Download(Uri location)
		{
			ResetState();
			InitializeStream(location);

			stream.Download(location);
		}

		public IEnumerator WaitForDownload(Uri location)
		{
			Download(location);

			// Update the download manager until we're done with the defined Stream
			while (!isResultReady)
			{
				yield return null;
			}
		}

		private void InitializeStream(Uri url)
		{
			// Uri.IsFile is true only for file: scheme URIs; http and any other scheme go to the
			// remote stream.
			if (url.IsFile)
			{
				stream = new LocalStream();
				Log.Message(this, "Targeting local file system for mod data");
			}
			else
			{
				stream = new RemoteStream();
				Log.Message(this, "Targeting remote server for mod data");
			}

			stream.OnDownloadEnd += onStreamHandlerComplete;
			stream.OnDownloadProgress += onStreamHandlerProgress;
		}

		private void onStreamHandlerComplete(DownloadStatus status, byte[] rawBytes)
		{
			// Stored before OnDownloadEnd is raised, so handlers that read Result or ResultCode
			// see this download's values.
			Result = rawBytes;
			ResultCode = status;

			ModEvent.Invoke<DownloadStatus, byte[]>(OnDownloadEnd, status, rawBytes);

			// Set after the event fires, so a coroutine waiting in WaitForDownload resumes only
			// once subscribers have run.
			isResultReady = true;
			stream = null;
		}

		private void onStreamHandlerProgress(float progress, DownloadSpeed speed)
		{
			ModEvent.Invoke<float, DownloadSpeed>(OnDownloadProgress, progress, speed);
		}

		private void ResetState()
		{
			// A stream still running from an earlier call no longer reports here
			if (stream != null)
			{
				stream.OnDownloadEnd -= onStreamHandlerComplete;
				stream.OnDownloadProgress -= onStreamHandlerProgress;
			}
			stream = null;
			Result = null;
			ResultCode = DownloadStatus.Unknown;
			isResultReady = false;
		}
	}
}
