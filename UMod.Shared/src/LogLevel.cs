namespace UMod.Shared
{
	/// <summary>
	/// Logging levels, highest first: a level logs its own calls and those of every lower level
	/// </summary>
	public enum LogLevel
	{
		Messages = 3,

		Warnings = 2,

		Errors = 1,

		Exceptions = 0
	}
}
