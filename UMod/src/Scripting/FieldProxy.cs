using System;

using UnityEngine;

using UMod.Scripting.Magic;

namespace UMod.Scripting
{
	// Proxy class for accessing the fields of a script instance
	public sealed class FieldProxy : IMemberProxy
	{
		// Owning script type object
		private ScriptProxy owner;
		
		// Access a field of this object by name
		public object this[string name, BindMode mode]
		{
			// The field is looked up on every access. A missing field throws TargetException
			// naming the type and field rather than returning null.
			get
			{
				// Attempt to locate the field
				System.Reflection.FieldInfo field = owner.ScriptType.FindCachedField( name, mode );
				if ( field == null )
					throw new System.Reflection.TargetException( string.Format( "Type '{0}' does not define a field called '{1}'", owner.ScriptType, name ) );

				// Get the value
				return field.GetValue( owner.Instance );
			}
			// The value is passed to reflection unconverted, and a value of an incompatible type
			// makes SetValue throw ArgumentException.
			set
			{
				// Attempt to locate the field
				System.Reflection.FieldInfo field = owner.ScriptType.FindCachedField( name, mode );
				if ( field == null )
					throw new System.Reflection.TargetException( string.Format( "Type '{0}' does not define a field called '{1}'", owner.ScriptType, name ) );

				// Set the value
				field.SetValue( owner.Instance, value );
			}
		}

		// Access a field of this object by name
		public object this[string name]
		{
			// The name-only indexer always binds with BindMode.Inherited.
			get { return this[name, BindMode.Inherited]; }
			set { this[name, BindMode.Inherited] = value; }
		}

		internal FieldProxy( ScriptProxy owner )
		{
			this.owner = owner;
		}
	}
}
