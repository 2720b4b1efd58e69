using System;
using System.Collections.Generic;
using System.Reflection;

using UnityEngine;

using UMod.Interface;
using UMod.Scripting.Runtime;
using UMod.Scripting.Security;

namespace UMod.Scripting
{
	// Creates a mod's scripts and runs them through the mod's script execution
	public sealed class ScriptExecutionContext
	{
		// The mod the scripts belong to
		private ModContext context;

		// Runs the scripts' load, update and unload events
		private ScriptExecution execution;

		// Every script activated by this context
		private readonly List<ScriptProxy> proxies = new List<ScriptProxy>();

		internal ScriptExecutionContext( ModContext context )
		{
			this.context = context;
			execution = ScriptExecution.CreateEnvironment( context );
		}

		// Creates every concrete IMod type of the assembly; MonoBehaviour ones only where the settings allow them
		public void ActivateAssembly( ScriptAssembly assembly )
		{
			bool allowBehaviours = ( (SecurityHandler)context.Security ).CanExecuteMonoBehaviours;

			foreach ( ScriptType type in assembly.FindAllTypes() )
			{
				Type rawType = type.RawType;
				if ( !typeof(IMod).IsAssignableFrom( rawType ) || rawType.IsAbstract || rawType.IsInterface || rawType.ContainsGenericParameters )
					continue;

				if ( typeof(MonoBehaviour).IsAssignableFrom( rawType ) && !allowBehaviours )
					continue;

				ActivateType( type, execution.gameObject );
			}
		}

		// Creates one instance of the type, as a component of the given object when it is a MonoBehaviour
		public ScriptProxy ActivateType( ScriptType type, GameObject gameObject )
		{
			object instance;
			if ( typeof(MonoBehaviour).IsAssignableFrom( type.RawType ) )
				instance = gameObject.AddComponent( type.RawType );
			else
				instance = Activator.CreateInstance( type.RawType );

			ScriptProxy proxy = new ScriptProxy( type, instance );
			proxies.Add( proxy );
			execution.AddScript( proxy );

			return proxy;
		}

		// Calls the named parameterless method on every script that declares it
		public void BroadcastMessage( string methodName )
		{
			BroadcastMessage( methodName, new object[0] );
		}

		// Calls the named method on every script that declares it with as many parameters as there are arguments
		public void BroadcastMessage( string methodName, object[] args )
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

			foreach ( ScriptProxy proxy in proxies.ToArray() )
			{
				object instance = proxy.Instance;
				if ( instance == null )
					continue;

				foreach ( MethodInfo method in instance.GetType().GetMethods( flags ) )
				{
					if ( method.Name == methodName && method.GetParameters().Length == args.Length )
					{
						method.Invoke( instance, args );
						break;
					}
				}
			}
		}

		// Disposes every script, so each gets its unload event, and removes the execution
		public void Kill()
		{
			foreach ( ScriptProxy proxy in proxies )
				proxy.Dispose();

			proxies.Clear();
			UnityEngine.Object.Destroy( execution.gameObject );
		}
	}
}
