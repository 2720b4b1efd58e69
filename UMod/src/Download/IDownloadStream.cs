using System;
using UnityEngine;

namespace UMod.Download
{
	/// <summary>
	/// defines a instance used for downloading
	/// </summary>
	internal interface IDownloadStream
	{
		/// <summary>
		/// invoked when the stream finishes
		/// </summary>
		event Action<DownloadStatus, byte[]> OnDownloadEnd;

		/// <summary>
		/// invoked during download progress
		/// </summary>
		event Action<float, DownloadSpeed> OnDownloadProgress;

		/// <summary>
		/// starts the download
		/// </summary>
		/// <param name="url">uri to download from</param>
		void Download(Uri url);
	}
}
