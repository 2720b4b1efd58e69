/*
 * An immutable speed value tagged with a unit, rounded to two decimals and printed with a unit
 * suffix. Equality and hashing compare both the unit and the rounded value, so two speeds that
 * round to the same figure are equal.
 */
using System;
using System.Collections.Generic;

namespace UMod.Download
{
	[Serializable]
	public sealed class DownloadSpeed : IEquatable<DownloadSpeed>
	{
		public DownloadUnit CurrentUnit { get; }
		public decimal Speed { get; }

		private static readonly Dictionary<DownloadUnit, string> unitStrings = new Dictionary<DownloadUnit, string>()
		{
			{ DownloadUnit.Bytes, "Bytes" },
			{ DownloadUnit.KiloBytes, "KB/s" },
			{ DownloadUnit.MegaBytes, "MB/s" }
		};

		internal DownloadSpeed() { }

		internal DownloadSpeed(decimal speed, DownloadUnit unit = DownloadUnit.Bytes)
		{
			// decimal.Round rounds half to even by default: 1.005 becomes 1.00 and 1.015 becomes
			// 1.02.
			Speed = decimal.Round(speed, 2);
			CurrentUnit = unit;
		}

		#region Overrides

		public bool Equals(DownloadSpeed other)
		{
			return other != null && CurrentUnit == other.CurrentUnit && Speed == other.Speed;
		}

		public override string ToString()
		{
			return ToString(true);
		}

		public string ToString(bool showUnit)
		{
			// For example, 12.5 in KiloBytes prints "12.5 KB/s", or just "12.5" without the unit.
			return showUnit ? string.Format("{0} {1}", Speed, UnitString(CurrentUnit)) : Speed.ToString();
		}

		public override int GetHashCode()
		{
			return CurrentUnit.GetHashCode() + Speed.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			if (obj is DownloadSpeed)
			{
				var speed = obj as DownloadSpeed;

				return Equals(speed);
			}

			return base.Equals(obj);
		}

		#endregion

		public static string UnitString(DownloadUnit unit)
		{
			foreach (var pair in unitStrings)
			{
				if (pair.Key == unit)
				{
					return pair.Value;
				}
			}

			// Any unit missing from the table falls back to "Bytes".
			return "Bytes";
		}

		/// <summary>
		/// Built with the parameterless constructor, so Speed is 0 and CurrentUnit is the enum's
		/// default value.
		/// </summary>
		public static DownloadSpeed zero = new DownloadSpeed();
	}
}
