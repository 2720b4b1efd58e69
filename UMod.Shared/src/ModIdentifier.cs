using System;
using UnityEngine;

namespace UMod.Shared
{
	/// <summary>
	/// PROTOBUF NOTE: MODIDENTIFIER IS ALREADY SERIALIZABLE
	/// The unique identifier attached to a set of mod data, which can then be correlated with physical file/name
	/// data. The size of the identifier is based upon the identifierLength static constant, which is currently 8
	/// ascii bytes.
	/// </summary>
	[Serializable]
	public class ModIdentifier : IEquatable<ModIdentifier>
	{
		/// <summary>
		/// The length in bytes of an identifier
		/// </summary>
		public static readonly int identifierLength		= 8;
		
		/// <summary>
		/// The human readable form of the identifier
		/// </summary>
		public string FriendlyIdentifier
		{
			get { return friendlyIdentifier; }
		}

		//A string version of the identifier, likely a publisher name
		[SerializeField]
		protected string friendlyIdentifier		 	= "";

		//The actual unique identifier array in byte form
		[HideInInspector, SerializeField]
		protected byte[] identifier 				= new byte[identifierLength];

		/// <summary>
		/// Create a basic identifier instance
		/// </summary>
		public ModIdentifier()
		{
		}

		/// <summary>
		/// Create a identifier instance from a given
		/// identifier byte array
		/// </summary>
		public ModIdentifier(byte[] identifier)
		{
			// Null input or input of the wrong length leaves the default all-zero identifier and
			// an empty friendly name.
			if (identifier == null || identifier.Length != identifierLength)
				return;

			this.identifier 		= identifier;
			friendlyIdentifier		= GetFriendlyIdentifier(identifier);
		}

		/// <summary>
		/// Create an instance of the identifier by using a friendly identifier
		/// </summary>
		public ModIdentifier(string friendlyIdentifier)
		{
			// Only the first 8 characters are kept, each truncated to a byte; a shorter string
			// leaves the remaining bytes zero.
			identifier 				= GetIdentifier(friendlyIdentifier);
			this.friendlyIdentifier	= friendlyIdentifier;
		}

		/// <summary>
		/// Determines whether this identifier is equal to another
		/// </summary>
		public bool Equals(ModIdentifier other)
		{
			// Passing null here throws; the == operator screens out null before reaching this
			// method.
			for (int i = 0; i < identifierLength; i++)
			{
				//Identifiers were not equal
				if (identifier[i] != other.identifier[i])
					return false;
			}
			
			return true;
		}

		/// <summary>
		/// Determines whether this identifier is equal to another object
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			
			ModIdentifier id = obj as ModIdentifier;
			if (id == null)
				return false;
			
			return Equals(id);
		}

		/// <summary>
		/// Gets a unique hash code for this identifier
		/// </summary>
		public override int GetHashCode()
		{
			// Hashes the same 8 bytes that Equals compares, so equal identifiers hash alike.
			return BitConverter.ToInt64(identifier, 0).GetHashCode();
		}

		/// <summary>
		/// Converts this identifier to its human readable format
		/// </summary>
		public override string ToString()
		{
			return friendlyIdentifier;
		}
		
		string GetFriendlyIdentifier(byte[] bytes)
		{
			char[] ident 		= new char[identifierLength];

			for (int i = 0; i < identifierLength; i++)
			{
				// Each byte maps straight to a char code from 0 to 255, which mirrors
				// GetIdentifier for Latin-1 characters.
				ident[i] 		= (char)bytes[i];
			}

			return new string(ident);
		}

		byte[] GetIdentifier(string value)
		{
			char[] friendlyIdentifierCharArray 		= value.ToCharArray();
			byte[] bytes							= new byte[identifierLength];

			for (int i = 0; i < identifierLength && i < friendlyIdentifierCharArray.Length; i++)
			{
				bytes[i] = (byte)friendlyIdentifierCharArray[i];
			}

			return bytes;
		}

		/// <summary>
		/// Identifier equality operator
		/// </summary>
		public static bool operator ==(ModIdentifier a, ModIdentifier b)
		{
			//They are both null
			if ((object)a == null && (object)b == null)
				return true;
			
			//One of them are null
			if ((object)a == null || (object)b == null)
				return false;
			
			return a.Equals(b);
		}

		/// <summary>
		/// Identifier not equal operator
		/// </summary>
		public static bool operator !=(ModIdentifier a, ModIdentifier b)
		{
			return !(a == b);
		}

		/// <summary>
		/// Identifier implicit operator for byte[]
		/// </summary>
		public static implicit operator ModIdentifier(byte[] identifier)
		{
			return new ModIdentifier(identifier);
		}

		/// <summary>
		/// Identifier implicit operator for string
		/// </summary>
		public static implicit operator ModIdentifier(string friendlyIdentifier)
		{
			return new ModIdentifier(friendlyIdentifier);
		}

		/// <summary>
		/// Identifier explicit operator for byte[]
		/// </summary>
		public static implicit operator byte[](ModIdentifier identifier)
		{
			// This returns the internal array itself, so writes to the result change the
			// identifier.
			return identifier.identifier;
		}

		/// <summary>
		/// Generates a potentially unique identifier based upon the current time bits
		/// </summary>
		/// <returns>The potentially unique identifier.</returns>
		public static ModIdentifier GeneratePotentiallyUnique()
		{
			// ToFileTime yields 8 bytes, which matches identifierLength, so the byte constructor
			// accepts the result.
			long time		= DateTime.Now.ToFileTime();
			
			if (time < 0)
				time 		= Math.Abs(time);

			return new ModIdentifier(BitConverter.GetBytes(time));
		}
	}
}
