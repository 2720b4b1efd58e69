using System;
using System.Text;

namespace UMod.Shared 
{
	/// <summary>
	/// A helper class to control log messages.
	/// </summary>
	public sealed class Log
	{
		/// <summary>
		/// Levels are compared by order, so a call logs only when the current level is at or above
		/// its own level.
		/// </summary>
		static LogLevel level	= LogLevel.Messages;

		/// <summary>
		/// Sets the logging level in the code.
		/// </summary>
		/// <param name="levelMask">Level mask.</param>
		public static void SetLogMode(LogLevel levelMask)
		{
			level = levelMask;
		}
		
		/// <summary>
		/// Send a message to the console.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="args">Arguments.</param>
		public static void Message(object sender, params object[] args)
		{
			// Messages need the highest level, so lowering the level to Warnings silences plain
			// messages first.
			if (level < LogLevel.Messages)
				return;
			
			UnityEngine.Debug.Log(BuildMessage(sender, args));
		}
		
		/// <summary>
		/// Send a warning to the console.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="args">Arguments.</param>
		public static void Warning(object sender, params object[] args)
		{
			if (level < LogLevel.Warnings)
				return;
			
			UnityEngine.Debug.LogWarning(BuildMessage(sender, args));
		}
		
		/// <summary>
		/// Send an error to the console.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="args">Arguments.</param>
		public static void Error(object sender, params object[] args)
		{
			if (level < LogLevel.Errors)
				return;
			
			UnityEngine.Debug.LogError(BuildMessage(sender, args));
		}
		
		/// <summary>
		/// Send a exception log to the console.
		/// </summary>
		/// <param name="e">Exception.</param>
		public static void Exception(Exception e)
		{
			if (level < LogLevel.Exceptions)
				return;
			
			UnityEngine.Debug.LogException(e);
		}
		
		static string BuildMessage(object sender, params object[] args)
		{
			StringBuilder builder = new StringBuilder();
		
			// The sender must not be null, because ToString is called on it directly.
			builder.Append(string.Format("[{0}]: ", sender.ToString()));
			
			for (int i = 0; i < args.Length; i++)
			{
				object arg = args[i];
				// Null arguments are dropped, but the separator check still uses the full count,
				// so a trailing null can leave an extra space.
				if (arg == null)
					continue;
				
				builder.Append(arg.ToString());
				if (i < args.Length - 1)
					builder.Append(' ');
			}
			
			return builder.ToString();
		}
	}
}
