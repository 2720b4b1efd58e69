using System;
using System.IO;
using UnityEngine;

namespace UMod.Shared
{
	////<summary>
	// Describes the base of a settings collection class
	//
	[Serializable]
	public abstract class ModSettings <T> : ScriptableObject where T : ModSettings<T>
	{
		const string defaultLocation = "Assets/Resources";
		
		/// <summary>
		/// The embedded ScriptableObject name
		/// </summary>
		public string AssetName
		{
			get { return typeof(T).Name + ".asset"; }
		}
		
		/// <summary>
		/// The embedded ScriptableObject file location
		/// </summary>
		public string AssetLocation
		{
			get 
			{
				object[] attributes 	= typeof(T).GetCustomAttributes(typeof(ModSettingsLocationAttribute), false);
				if (attributes.Length == 0)
					return Path.Combine(defaultLocation, this.AssetName);
				
				// Without the attribute the location is "Assets/Resources/T.asset"; with it, the
				// location is the attribute's folder joined to the asset name.
				return Path.Combine((attributes[0] as ModSettingsLocationAttribute).Location, this.AssetName);
			}
		}
		
		string AssetRelativeLocation
		{
			get
			{
				string location				= AssetLocation;
				// The location must contain "Resources"; for "Assets/Mods/Resources/X.asset" this
				// keeps "X.asset" by also dropping the separator after the folder name.
				int resourcesIndex			= location.IndexOf("Resources");
				resourcesIndex				+= "Resources".Length;
				location					= location.Remove(0, resourcesIndex + 1);
				
				return location;
			}
		}
		
		/// <summary>
		/// Gets or sets the active ScriptableObject inside the Resources location
		/// </summary>
		public static T Active
		{
			get { return ActiveSettings(false); }
			internal set { instance = value; }
		}
		
		/// <summary>
		/// Gets the singleton instance of the embedded Settings class
		/// </summary>
		public static T ActiveSettings(bool forceReload = false)
		{
			//The embedded instance doesn't exist (or reload is forced), create it
			if (forceReload || (object)instance == null)
				instance = LoadResources();
			
			//The static instance is null, create a runtime version
			if ((object)instance == null)
				instance = ScriptableObject.CreateInstance<T>();
			
			return instance;
		}
		
		/// <summary>
		/// Loads the ScriptableObject resources inside The Resource folder
		/// /// </summary>
		/// <returns> The loaded settings file, or a newly created settings instance if the file didn't exist.</returns>
		public static T LoadResources()
		{
			//Create a runtime backup copy of the file
			instance 			= ScriptableObject.CreateInstance<T>();
			
			//Try and find the instance inside the Resources folder
			string fileLocation				= instance.AssetRelativeLocation.Replace(".asset", "").Replace('\\', '/');
			// Resources.Load expects a path relative to Resources, with forward slashes and no
			// extension.
			UnityEngine.Object resources 	= Resources.Load(fileLocation);
			if (Application.isPlaying && resources == null)
				Log.Warning(typeof(T), "Failed to load settings from resources, using defaults");
			
			return resources as T;
		}
		
		//Singleton instance
		static T instance;
	}
	
	/// <summary>
	/// An attribute that is marked on a derived class type of ModSetting, used to define where
	/// the embedded Scriptable object exists.
	/// 
	/// Example:
	/// 	MyClass.asset inside the Assets/Resources folder, is simply the class ModSetting<MyClass>, and no attribute.
	/// 	MyClass.asset inside a Assets/Mods/Resources folder, is ModSetting<MyClass> marked with the Attribute
	/// 				 ModSettingsLocationAttribute("Assets/Mods/Resources").
	/// </summary>
	[Serializable]
	[AttributeUsageAttribute(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class ModSettingsLocationAttribute : Attribute
	{
		//The location of the resources folder
		public string Location				{ get { return location; } }
		
		string location						= "";

		/// <summary>
		/// Creates a new instance of the attribute with the given location
		/// </summary>
		public ModSettingsLocationAttribute(string location)
		{
			this.location					= location;
		}
	}
}
