/*
 * Mod-side scripts for the tests. CountingScript and CountingBehaviour, one per script base type,
 * count load, update and unload events and keep in message the arguments of the last Ping they
 * received. LinkedScript holds fields of many kinds, down to nested and arrayed Stats, for a saved
 * mod object to restore.
 */
using System;
using UMod.Interface;
using UnityEngine;

namespace TestMod
{
	// Counts its events and keeps the last broadcast it got
	public class CountingScript : ModScript
	{
		public int loaded, updates, unloaded;
		public bool sawHost;
		public object[] message;

		public override void OnModLoaded() { loaded++; sawHost = ModHost != null && ModAssets != null && ModScripts != null && ModSecurity != null; }
		public override void OnModUpdate() { updates++; }
		public override void OnModUnload() { unloaded++; }

		void Ping() { message = new object[0]; }
		/// <summary>
		/// message holds exactly the arguments that arrived, so a test can tell which overload a
		/// broadcast of one or two values reached.
		/// </summary>
		void Ping(object value) { message = new[] { value }; }
		void Ping(int a, int b) { message = new object[] { a, b }; }
	}

	public class CountingBehaviour : ModScriptBehaviour
	{
		public int loaded, updates, unloaded;
		public bool sawHost;
		public object[] message;

		public override void OnModLoaded() { loaded++; sawHost = ModHost != null && ModAssets != null && ModScripts != null && ModSecurity != null; }
		public override void OnModUpdate() { updates++; }
		public override void OnModUnload() { unloaded++; }

		void Ping() { message = new object[0]; }
	}

	public enum Mood { Calm, Angry }

	[Serializable]
	public class Stats
	{
		public int health;
		public string title;
		public Stats next;
		public int[] marks;
	}

	// A script that the build tool saves onto a mod object and the runtime relinks
	public class LinkedScript : ModScriptBehaviour
	{
		public int count;
		public string label;
		public Mood mood;
		public float[] weights;
		public Material material;
		public Stats stats;
		public Stats[] squad;
		public PrefabReference<TextAsset> icon;
	}
}
