/*
 * Asset handles for particle effect prefabs under Particles/: creature catch target, feeding
 * effects, arena shield, incense, spell casting, capture battle and armageddon hit.
 */
namespace ElriVex.Main
{
    public class Particles
    {
        public GameObjectAsset catchCreature = new GameObjectAsset("Particles/FX_target");
        public GameObjectAsset creatureOnFeed = new GameObjectAsset("Particles/p_FX_feed");
        public GameObjectAsset creatureOnFeedReaction =  new GameObjectAsset("Particles/p_FX_feedReaction");
        public GameObjectAsset creatureOnFeedHitting =  new GameObjectAsset("Particles/p_FX_feedHitting");
        public GameObjectAsset protectedArena = new GameObjectAsset("Particles/p_FX_buildingShield");
        public GameObjectAsset incenseEffect = new GameObjectAsset("Particles/p_FX_pheromone");
        /// <summary>
        /// Armageddon gets its own cast burst. The default effect is used for other spells.
        /// </summary>
        public GameObjectAsset castSpellEffectArmageddon = new GameObjectAsset("Particles/p_altarBurst");
        public GameObjectAsset castSpellEffectDefault = new GameObjectAsset("Particles/p_FX_altar_magic");
        public GameObjectAsset capturableBattleEffect = new GameObjectAsset("Particles/p_FX_buildingAttack");
        public GameObjectAsset armageddonHitEffect = new GameObjectAsset("Particles/p_altarArmageddonHit");
    }
}
