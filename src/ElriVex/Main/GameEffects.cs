/*
 * Builds resource paths for fight effect prefabs from the element, skill quality and charge count.
 * Each GameObjectAsset is cached under "group:key", so repeated requests reuse one asset object.
 * The group only separates cache keys; the path loaded is the prefix plus the key.
 */
using System.Collections.Generic;
using Gen;
using UnityEngine;

namespace ElriVex.Main
{
    public class GameEffects
    {
        private readonly Dictionary<string, GameObjectAsset> _effects = new Dictionary<string, GameObjectAsset>();
        
        public GameObject GetChargingEffect(ElementType element, bool fast)
        {
            return GetEffect(
                "charging",
                (fast ? "fast_" : "slow_") + element.ToString().ToLower(),
                "FightEffects/Charging/p_charge_");
        }

        public GameObject GetAttackEffect(bool charged, ElementType element, SkillQuality quality, int charges)
        {
            var elementName = element.ToString().ToLower();
            var qualityName = quality.ToString().ToLower();
            // One charge gives "long", two give "middle", and any other count, including 0, gives
            // "short". For example, two charges load
            // FightEffects/AttackCharged/p_charged_<element>_<quality>_middle.
            var chargeLength = charges == 1 ? "long" : charges == 2 ? "middle" : "short";
            return charged
                ? GetEffect(
                    "charged_attack",
                    elementName + "_" + qualityName + "_" + chargeLength,
                    "FightEffects/AttackCharged/p_charged_")
                : GetEffect(
                    "base_attack",
                    elementName + "_" + qualityName,
                    "FightEffects/AttackMain/p_shot_");
        }

        /// <summary>
        /// Both branches use the same element key. The distinct groups keep the dodge and normal
        /// impacts apart in the cache.
        /// </summary>
        public GameObject GetImpact(ElementType element, bool dogle)
        {
            return dogle
                ? GetEffect(
                    "impact_dogle",
                    element.ToString().ToLower(),
                    "FightEffects/ImpactDodge/p_impact_")
                : GetEffect(
                    "impact",
                    element.ToString().ToLower(),
                    "FightEffects/Impact/p_impact_");
        }
        
        public GameObject GetTransitionFadeEffect()
        {
            // The empty group gives the cache key ":transitionFade".
            return GetEffect(
                string.Empty,
                "transitionFade",
                "Effects/");
        }

        /// <summary>
        /// The same key string is used for the lookup and the store, so each effect path is built
        /// into an asset only once.
        /// </summary>
        private GameObject GetEffect(string group, string key, string prefix)
        {
            GameObjectAsset go;
            if (_effects.TryGetValue(group + ":" + key, out go))
            {
                return go;
            }

            go = new GameObjectAsset(prefix + key);
            _effects[group + ":" + key] = go;
            return go;
        }
    }
}
