namespace UMod.Shared
{
	/// <summary>
	/// Gives one shared instance of a class, created on first use
	/// </summary>
	public abstract class Singleton<T> where T : class, new()
	{
		private static T instance;

		public static T Get
		{
			get
			{
				if (instance == null)
					instance = new T();
				return instance;
			}
		}
	}
}
