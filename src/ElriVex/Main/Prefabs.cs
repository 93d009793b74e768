/*
 * Groups the game's asset collections into static fields of Prefabs, each built when the class is
 * first used, and lists the screen assets in PrefabScreens by their resource path. Init runs a
 * setup step for only the creature and texture groups.
 */
using System;
using ElriVex.Component;
using ElriVex.Main;
using Object = UnityEngine.Object;

namespace ElriVex.Main
{
	/// <summary>
	/// Prefabs class for initialization of all assets in the game (monojects, prefabs, atlases etc)
	/// </summary>
	public class Prefabs
	{
		public static PrefabScreens screen = new PrefabScreens();
		public static Interfaces ui = new Interfaces();
		public static Particles particles = new Particles();
		public static Creatures creatures = new Creatures();
		public static Sprites sprites = new Sprites();
		public static GameEffects gameEffects = new GameEffects();
		public static TextureResources textures = new TextureResources();
		
		/// <summary>
		/// Calls Init on creatures before textures. The other five groups (screen, ui, particles,
		/// sprites, gameEffects) are only constructed and get no call here.
		/// </summary>
		public static void Init()
		{
			creatures.Init();
			textures.Init();
		}
	}

	/// <summary>
	/// Each field names one screen by its path under Screens/, passed to GameObjectAsset.
	/// </summary>
	public class PrefabScreens
	{
		public GameObjectAsset login = new GameObjectAsset("Screens/LoginScreen");
		public GameObjectAsset world = new GameObjectAsset("Screens/WorldScreen");
		public GameObjectAsset avatarCustomization = new GameObjectAsset("Screens/AvatarCustomizationScreen");
		public GameObjectAsset arenaBattle = new GameObjectAsset("Screens/BattleScreen");
		public GameObjectAsset gotcha = new GameObjectAsset("Screens/GotchaScreen");
		public GameObjectAsset creatureDetails = new GameObjectAsset("Screens/CreatureDetailsScreen");
		public GameObjectAsset account = new GameObjectAsset("Screens/AccountScreen");
		public GameObjectAsset creadexItem = new GameObjectAsset("Screens/CreadexScreen");
		public GameObjectAsset registerCreature = new GameObjectAsset("Screens/RegisterCreatureScreen");
		public GameObjectAsset wizardBattle = new GameObjectAsset("Screens/WizardBattlesScreen");
        public GameObjectAsset loading = new GameObjectAsset("Screens/LoadingScreen");
	}
}
