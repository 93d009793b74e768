/*
 * Shows a stadium building: a click sends a use request for the building, each state update tints
 * the stadium and ray renderers by the arena's alliance, and each frame an effect is shown while
 * the arena's protection window is open. UpdateState and Update both read the building's arena
 * data, and getColor supplies the tint.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Component.Localization;
using ElriVex.Controller;
using ElriVex.UI;
using Util;
using Gen;
using Service;

namespace ElriVex.Data
{
    public class StadiumData : BuildingData
    {
        static readonly Color Neutral = GameObjectEx.IntToColor (0xFFCF00);
        public Renderer[] stadiumRenderers;
        public Material stadiumMaterial;
        public Renderer rayHighRenderer;
        public Material rayHighMaterial;
        /// <summary>
        /// Holds the spawned protection effect, or null while there is none; Update uses this to
        /// create the effect once and to destroy it once.
        /// </summary>
        GameObject _protectionEffect;

        public StadiumData ()
        {
        }

        public override void OnPointerClick (PointerEventData eventData)
        {
            // The request carries the building's id, coordinates and dungeon id; TryUseBuilding
            // decides whether the building is used.
            TryUseBuilding (new FBuildingRequest (building.id, building.coords, building.dungeonId));
        }

        protected override void UpdateState (FBuilding newBuilding)
        {
            var colorType = newBuilding.arena.allianceType;

            var color = getColor(colorType);

            // The shader properties differ: stadium renderers take the tint as _TeamCol and the
            // ray renderer takes it as _Color, and the ray renderer may be absent.
            foreach (var r in stadiumRenderers)
                r.sharedMaterial.SetColor("_TeamCol", color);
            
            if (rayHighRenderer != null && rayHighRenderer.sharedMaterial != null)
                rayHighRenderer.sharedMaterial.SetColor("_Color", color);
        }

        protected void Update ()
        {
            // Protection holds while the time is before the creation time plus its lifetime; with
            // creationTime 100 and protectionTtl 30 it holds until 130.
            var protection = Time.realtimeSinceStartup < building.arena.creationTime + building.arena.protectionTtl;

            if (protection && _protectionEffect == null) {
                _protectionEffect = Instantiate ((GameObject) Main.Prefabs.particles.protectedArena);
                _protectionEffect.SetParent (gameObject);
                _protectionEffect.SetActive (true);
            }
            if (!protection && _protectionEffect != null) {
                Destroy (_protectionEffect);
                _protectionEffect = null;
            }
        }

        /// <summary>
        /// A null alliance and any value other than BLUE or RED both give the neutral tint.
        /// </summary>
        private Color getColor(AllianceType? alliance)
        {
            if (alliance == null)
                return Neutral;

            switch (alliance)
            {
                case AllianceType.BLUE:
                    return Color.blue;
                case AllianceType.RED:
                    return Color.red;
                default:
                    return Neutral;
            }
        }
    }
}
