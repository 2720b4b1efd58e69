/*
 * Download outcome codes and size units, each numbered from 0 in declaration order.
 */
using System;

namespace UMod.Download
{
	[Serializable]
	public enum DownloadStatus
	{
		Unknown,

		FileNotFound,

		Success,

		LocalFailure,

		RemoteFailure,

		Cancelled
	}

	[Serializable]
	public enum DownloadUnit
	{
		Bytes,

		KiloBytes,

		MegaBytes
	}
}
