using System;

namespace UMod.Shared
{
	/// <summary>
	/// Holds basic constant versioning information
	/// </summary>
	public abstract class ModVersion <T> where T : ModVersion<T>
	{		
		const int defaultMajor		= 1;
		const int defaultMinor		= 0;
		const int defaultRevision	= 0;
		
		static T instance;

		/// <summary>
		/// The major version to use when parsing
		/// </summary>
		public abstract int MajorVersion		{ get; }

		/// <summary>
		/// The minor version to use when parsing
		/// </summary>
		public abstract int MinorVersion		{ get; }

		/// <summary>
		/// The revision version to use when parsing
		/// </summary>
		public abstract int RevisionVersion		{ get; }

		/// <summary>
		/// Attempts to parse the versioning information from a string
		/// </summary>
		public virtual bool TryParse(string stringVersion, out int major, out int minor, out int revision)
		{
			string[] tokens 		= stringVersion.Split(new char[] { '.' }); 
			// Versions need at least three dot-separated parts; any extra parts are ignored.
			if (tokens.Length < 3)
			{
				DefaultVersion(out major, out minor, out revision);
				return false;
			}
			
			//Trim white spaces, since they are not really valid values
			for (int i = 0; i < tokens.Length; i++)
				tokens[i] = tokens[i].Trim();
			
			// On any failed part all three outputs are reset to 1.0.0, so no partial results leak
			// out.
			if (!int.TryParse(tokens[0], out major))
			{
				DefaultVersion(out major, out minor, out revision);
				return false;
			}
			if (!int.TryParse(tokens[1], out minor))
			{
				DefaultVersion(out major, out minor, out revision);
				return false;
			}
			if (!int.TryParse(tokens[2], out revision))
			{
				DefaultVersion(out major, out minor, out revision);
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Transforms the current version to a readable string version
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0}.{1}.{2}", MajorVersion, MinorVersion, RevisionVersion);
		}
		
		/// <summary>
		/// Gets the current version implementation
		/// </summary>
		public static string VersionString()
		{
			CreateInstanceIfNull();
			return instance.ToString();
		}
		
		/// <summary>
		/// Determines whether the given string version is the same or lower than the
		/// implementation
		/// </summary>
		public static bool IsSameVersionOrLower(string version)
		{
			// Unlike TryParse, tokens are not trimmed here; int.Parse tolerates surrounding
			// whitespace by default.
			string[] tokens 		= version.Split(new char[] { '.' }); 
			if (tokens.Length < 3)
				return false;
			
			try
			{
				int major 						= int.Parse(tokens[0]);
				int minor 						= int.Parse(tokens[1]);
				int revision					= int.Parse(tokens[2]);
				return IsSameVersionOrLower(major, minor, revision);
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Determines whether the given integer version is the same or lower than the
		/// implementation
		/// </summary>
		public static bool IsSameVersionOrLower(int major, int minor, int revision)
		{
			CreateInstanceIfNull();
			// Parts are compared in order, so 1.9.9 counts as lower than 2.0.0.
			if (major != instance.MajorVersion)
				return major < instance.MajorVersion;
			if (minor != instance.MinorVersion)
				return minor < instance.MinorVersion;
			if (revision > instance.RevisionVersion)
				return false;
			
			return true;
		}

		/// <summary>
		/// Applies the default versioning information
		/// </summary>
		protected void DefaultVersion(out int major, out int minor, out int revision)
		{
			//default
			major		= defaultMajor;
			minor		= defaultMinor;
			revision	= defaultRevision;
		}

		static void CreateInstanceIfNull()
		{
			// T needs a public parameterless constructor; otherwise Activator throws at first use.
			if (instance == null)
				instance = Activator.CreateInstance<T>();
		}
	}
}
