/*
 * Turns a running byte count into a speed by dividing the bytes gained since the previous sample
 * by the elapsed wall-clock time. It keeps the last few samples for averaging and scales each
 * result into bytes, kilobytes or megabytes per second. The first call after construction or Reset
 * only records a baseline.
 */
using System;
using System.Collections.Generic;

namespace UMod.Download
{
	/// <summary>
	/// Async HTTP download speed measurement helper
	/// </summary>
	internal sealed class DownloadSpeedMeasure
	{
		public DownloadSpeed CurrentSpeed { get; private set; } = new DownloadSpeed();

		const int maxHistory = 4;
		private long lastBytes;
		private DateTime lastTime;
		private readonly List<long> lastSpeeds = new List<long>();
		private const long kiloByteUnit = 1024, megaByteUnit = 1048576;

		public DownloadSpeed Measure(long currentBytes)
		{
			// A zero baseline marks the first sample: the time and count are stored and the
			// previous speed is returned unchanged.
			if (lastBytes == 0)
			{
				lastTime = DateTime.Now;
				lastBytes = currentBytes;
				return CurrentSpeed;
			}

			var diff = DateTime.Now - lastTime;

			// Avoids dividing by zero when two samples land within the clock's resolution.
			if (diff.TotalSeconds == 0)
			{
				return CurrentSpeed;
			}

			// For example, 512000 more bytes over 0.5 s gives 1024000 bytes per second.
			var speed = (long)((currentBytes - lastBytes) / diff.TotalSeconds);
			lastSpeeds.Add(speed);

			// Keeps at most maxHistory (4) samples, dropping the oldest first.
			if (lastSpeeds.Count > maxHistory)
			{
				lastSpeeds.RemoveAt(0);
			}

			CurrentSpeed = FromBytesPerSecond(speed);
			lastTime = DateTime.Now;
			lastBytes = currentBytes;

			return CurrentSpeed;
		}

		public DownloadSpeed MeasureAverage(long currentBytes)
		{
			var result = Measure(currentBytes);

			if (lastBytes == 0 || lastSpeeds.Count == 0)
			{
				return result;
			}

			var sum = 0L;

			foreach (var spd in lastSpeeds)
			{
				sum += spd;
			}

			// Integer division truncates the mean, for example 1000, 1001 and 1001 average to
			// 1000.
			var avg = sum / lastSpeeds.Count;

			return FromBytesPerSecond(avg);
		}

		public DownloadSpeed FromBytesPerSecond(long bytesPerSecond)
		{
			var unit = DownloadUnit.Bytes;
			var speed = (decimal)bytesPerSecond;

			// The comparisons are strict: exactly 1048576 bytes per second stays in KB/s as 1024,
			// and exactly 1024 stays in Bytes; 2097152 becomes 2 MB/s.
			if (bytesPerSecond > megaByteUnit)
			{
				unit = DownloadUnit.MegaBytes;
				speed /= megaByteUnit;
			}
			else if (bytesPerSecond > kiloByteUnit)
			{
				unit = DownloadUnit.KiloBytes;
				speed /= kiloByteUnit;
			}

			return new DownloadSpeed(speed, unit);
		}

		public void Reset()
		{
			lastSpeeds.Clear();
			lastBytes = 0;
			lastTime = DateTime.Now;
		}
	}
}
