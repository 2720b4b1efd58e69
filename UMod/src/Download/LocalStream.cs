/*
 * Reads a whole file from disk in one blocking call and reports it through the same end and
 * progress events as a network download. On success it raises a single full-progress update at
 * zero speed before the success event. Failures raise the end event with a null payload and a
 * status that tells a non-file URI apart from a missing file.
 */
using System;
using System.IO;
using UMod.Shared;

namespace UMod.Download
{
	internal sealed class LocalStream : IDownloadStream
	{
		public event Action<DownloadStatus, byte[]> OnDownloadEnd;
		public event Action<float, DownloadSpeed> OnDownloadProgress;

		public void Download(Uri url)
		{
			if (!url.IsFile)
			{
				ModEvent.Invoke<DownloadStatus, byte[]>(OnDownloadEnd, DownloadStatus.LocalFailure, null);
				Log.Error(this, "Failed to load the file, It looks like files are missing");
				return;
			}

			if (!File.Exists(url.LocalPath))
			{
				ModEvent.Invoke<DownloadStatus, byte[]>(OnDownloadEnd, DownloadStatus.FileNotFound, null);
				Log.Error(this, "File not found");
				return;
			}

			// FileShare.ReadWrite lets the file open while another process has it open for
			// writing; the int cast limits the read length to what fits in an int.
			using (var reader = new BinaryReader(File.Open(url.LocalPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
			{
				var bytes = reader.ReadBytes((int)reader.BaseStream.Length);

				if (bytes != null)
				{
					ModEvent.Invoke<float, DownloadSpeed>(OnDownloadProgress, 1f, DownloadSpeed.zero);
					ModEvent.Invoke<DownloadStatus, byte[]>(OnDownloadEnd, DownloadStatus.Success, bytes);

					return;
				}
			}

			ModEvent.Invoke<DownloadStatus, byte[]>(OnDownloadEnd, DownloadStatus.LocalFailure, null);
			Log.Error(this, "Failed to load file from local stream");
		}
	}
}
