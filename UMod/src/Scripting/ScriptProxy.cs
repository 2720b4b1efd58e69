using System;

using UMod.Shared;

namespace UMod.Scripting
{
	// Wraps one script instance created in a script domain
	public sealed class ScriptProxy : IDisposable
	{
		// Raised before a proxy lets go of its instance
		public static event Action<ScriptProxy> OnWillDispose;

		// The type of the script
		private ScriptType scriptType;

		// The script instance, null once disposed
		private object instance;

		// Access to the instance's fields
		private FieldProxy fields;

		// The type of the script
		public ScriptType ScriptType
		{
			get { return scriptType; }
		}

		// The script instance, null once disposed
		public object Instance
		{
			get { return instance; }
		}

		// Access to the instance's fields by name
		public FieldProxy Fields
		{
			get { return fields; }
		}

		internal ScriptProxy( ScriptType scriptType, object instance )
		{
			this.scriptType = scriptType;
			this.instance = instance;
			fields = new FieldProxy( this );
		}

		// Gets the instance as the given type; null, or an InvalidCastException when asked, if it is not one
		public T GetInstanceAs<T>( bool throwOnError ) where T : class
		{
			T result = instance as T;
			if ( result == null && throwOnError )
				throw new InvalidCastException( string.Format( "The script '{0}' is not a '{1}'", scriptType, typeof(T) ) );

			return result;
		}

		// Lets go of the instance; a component instance is destroyed
		public void Dispose()
		{
			ModEvent.Invoke( OnWillDispose, this );

			UnityEngine.Object component = instance as UnityEngine.Object;
			if ( component != null )
				UnityEngine.Object.Destroy( component );

			instance = null;
		}
	}
}
