using System;
using UnityEngine;

namespace UMod.Shared
{
	//A MonoBehaviour type that identifies the object to mod elements, and provides information
	//about the mod object itself, as well as notifiers for instantiation and destruction.
	[ModDontCompile]
	[Serializable]
	public sealed class ModObjectIdentity : MonoBehaviour
	{
		public static event Action<ModObjectIdentity> OnModObjectCreated;
		public static event Action<ModObjectIdentity> OnModObjectDestroyed;
		
		/// <summary>
		/// The overall mod identity
		/// </summary>
		public ModIdentity ModIdentity						{ get { return modIdentity; } }

		/// <summary>
		/// The overall Mod object identifier
		/// </summary>
		public ModObjectIdentifier ObjectIdentity			{ get { return objectIdentifier; } }
		
		[SerializeField]
		ModIdentity modIdentity 							= new ModIdentity();
		[SerializeField]
		ModObjectIdentifier objectIdentifier				= new ModObjectIdentifier();
		
		void Awake()
		{
			// Awake runs inside AddComponent, before AssociateObject assigns the identity fields,
			// so only a copy of an identified object is announced here.
			if (objectIdentifier.Hash != 0)
				ModEvent.Invoke(OnModObjectCreated, this);
		}
		
		void OnDestroy()
		{
			ModEvent.Invoke(OnModObjectDestroyed, this);
		}

		/// <summary>
		/// Applies the object identity component and generates a unique identifier for the given GameObject
		/// Returns the identity if it already exists prior to the call
		/// </summary>
		public static ModObjectIdentity AssociateObject(GameObject go)
		{
			if (go == null)
				return null;
			
			// An existing component is returned unchanged, and its identifier is not regenerated.
			ModObjectIdentity info 							= go.GetComponent<ModObjectIdentity>();
			if (info != null)
				return info;

			info											= go.AddComponent<ModObjectIdentity>();
			// The values are copied into this object's own ModIdentity, so later changes to the
			// master's name or version are not reflected.
			info.ModIdentity.ModName						= ModIdentity.MasterIdentity.ModName;
			info.ModIdentity.ModVersion						= ModIdentity.MasterIdentity.ModVersion;
			info.ModIdentity.ModIdentifier					= ModIdentity.MasterIdentity.ModIdentifier;
			info.objectIdentifier							= ModObjectIdentifier.GenerateUnique();
			ModEvent.Invoke(OnModObjectCreated, info);
			
			return info;
		}

		/// <summary>
		/// Finds an object with the given ModObjectIdentifier and returns its Component
		/// </summary>
		public static ModObjectIdentity FindWithIdentifier(ModObjectIdentifier identifier)
		{
			// This scans every active ModObjectIdentity in the scene on each call, so its cost
			// grows with the object count.
			ModObjectIdentity[] ids = GameObject.FindObjectsOfType<ModObjectIdentity>();
			foreach (ModObjectIdentity id in ids)
			{
				if (id.objectIdentifier == identifier)
					return id;
			}
			
			return null;
		}
	}
}
