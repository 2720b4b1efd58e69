namespace UMod
{
	/// <summary>
	/// describes the path validity
	/// </summary>
	public enum ModPathError
	{
		/// <summary>
		/// no error was reached during the path validation
		/// </summary>
		NoError,

		/// <summary>
		/// the path is empty
		/// </summary>
		EmptyPath,

		/// <summary>
		/// the path contains invalid characters
		/// </summary>
		InvalidFormat,

		/// <summary>
		/// the path contains an invalid directory
		/// </summary>
		InvalidDirectory
	}
}
