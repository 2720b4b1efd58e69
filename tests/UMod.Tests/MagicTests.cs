/*
 * Tests how a loaded mod reaches game components through text keys, and that it reaches only the
 * members the ModClass attribute exposes. A key can name the member alone, prefix it with the
 * component type, or prefix that with the object name. Hero marks its members one by one, Door is
 * exposed with ModClassExpose.Public, and Chest carries no attribute. Each test adds components to
 * game objects before loading the scripted test mod, then works through the ModScripts of its
 * running CountingScript.
 */
using UMod.Exceptions;
using UMod.Interface;
using UnityEngine;
using Xunit;

namespace UMod.Tests
{
	// Game scripts, exposed to mods in each of the ways ModClass offers
	[ModClass]
	public class Hero : MonoBehaviour
	{
		[ModField] public int health = 10;
		/// <summary>
		/// Private, but marked ModField, so the first test can still read it as "Hero.mana".
		/// </summary>
		[ModField] private int mana = 3;
		/// <summary>
		/// Has no ModField, so reading "Hero.secret" throws ModSecurityException.
		/// </summary>
		public int secret = 7;
		[ModProperty] public string Title { get; set; } = "knight";
		/// <summary>
		/// Getter only, so setting it throws ModReflectionException rather than a security error.
		/// </summary>
		[ModProperty] public int Level { get { return 3; } }
		[ModMethod] public int Add(int a, int b) { return a + b; }
		[ModMethod] public void Heal() { health = 100; }
	}

	[ModClass(ModClassExpose.Public)]
	public class Door : MonoBehaviour
	{
		public bool open;
		/// <summary>
		/// The private setter lets mods read Knocks, but writing it throws ModSecurityException.
		/// </summary>
		public int Knocks { get; private set; }
		public void Open() { open = true; }
	}

	public class Chest : MonoBehaviour
	{
		public int gold = 5;
	}

	public class MagicTests : EngineTest
	{
		IModScripts LoadModScripts()
		{
			LoadOrFail(ModFolder.WriteScripted(root));
			// The cast to ModScript is what reaches ModScripts, the entry point every test uses.
			return ((ModScript)Script("CountingScript")).ModScripts;
		}

		[Fact]
		public void AModReadsWritesAndCallsGameScriptsByTextKey()
		{
			new GameObject("Player").AddComponent<Hero>();
			IModScripts scripts = LoadModScripts();

			// "health", "Hero.health" and "Player.Hero.health" all reach the same field of the one
			// Hero.
			Assert.Equal(10, scripts.Field.GetValue<int>("health"));
			scripts.Field["Hero.health"] = 25;
			Assert.Equal(25, scripts.Field["Player.Hero.health"]);
			Assert.Equal("knight", scripts.Property["Title"]);
			scripts.Property.SetValue("Hero.Title", "queen");
			Assert.Equal("queen", scripts.Property.GetValue<string>("Player.Hero.Title"));
			Assert.Equal(5, scripts.InvokeReturn<int>("Hero.Add", 2, 3));
			scripts.Invoke("Player.Hero.Heal");
			Assert.Equal(100, scripts.Field["health"]);
			Assert.Equal(3, scripts.Field["Hero.mana"]);
		}

		[Fact]
		public void OnlyExposedMembersAreReachedAndMisuseFails()
		{
			GameObject game = new GameObject("Game");
			game.AddComponent<Hero>();
			game.AddComponent<Door>();
			game.AddComponent<Chest>();
			IModScripts scripts = LoadModScripts();

			Assert.Throws<ModSecurityException>(() => scripts.Field["Chest.gold"]);
			Assert.Throws<ModSecurityException>(() => scripts.Field["Hero.secret"]);
			scripts.Invoke("Door.Open");
			Assert.True(game.GetComponent<Door>().open);
			Assert.Equal(0, scripts.Property["Door.Knocks"]);
			Assert.Throws<ModSecurityException>(() => scripts.Property["Door.Knocks"] = 4);
			Assert.Throws<ModReflectionException>(() => scripts.Property["Hero.Level"] = 4);
			// Add takes two parameters, so a call with one argument fails with
			// ModReflectionException.
			Assert.Throws<ModReflectionException>(() => scripts.InvokeReturn("Hero.Add", 2));
			// A key naming no existing component yields null instead of throwing.
			Assert.Null(scripts.Field["Nobody.health"]);
		}
	}
}
