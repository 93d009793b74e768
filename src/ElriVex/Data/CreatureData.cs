/*
 * Wild creature on the map. A tap asks the server to start catching it, and on success zooms the
 * camera in and opens the catching screen. A null reply or a failure destroys the creature object
 * instead. Update removes the creature through the creature controller once its ttl has passed
 * since liveFrom.
 */
using System.Collections;
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Gotcha.Logic;
using ElriVex.Main;
using ElriVex.UI;
using GoShared;
using Service;
using UnityEngine;
using UnityEngine.EventSystems;
using Util;

namespace ElriVex.Data
{
    public class CreatureData : ZoomInData, IPointerClickHandler
    {
        public FWildCreature Creature;
        public float liveFrom;
        public GameObject TapEffect;
        private bool _isZooming;
        /// <summary>
        /// Static, so while one start request is pending, taps on every creature are ignored.
        /// </summary>
        private static bool _starting;
        private const float CreatureDisapearByTtlTime = 0f;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!WorldContext.i.IsWorldScreenAvailable() || _starting)
            {
                return;
            }
            // The tap effect is parented to the creature and removed after six seconds.
            GameObject tapEffect = Instantiate(TapEffect, transform);
            tapEffect.transform.localPosition = new Vector3(0, 0.05f, 0);
            Destroy(tapEffect, 6f);

            _starting = true;
            Debug.Log("StartCatchingCreature: " + Creature.id + ", " + Creature.name + ", " + Creature.coords.ToUserString());
            Services.gamePlay.StartCatchingCreature(FCreatureRequest.of(Creature, true))
                .OnSuccess(catchingCreature =>
                {
                    // The flag is cleared on both outcomes so later taps work again.
                    _starting = false;
                    // A null result is handled like a failure: the creature object is destroyed.
                    if (catchingCreature == null)
                    {
                        try
                        {
                            Debug.Log("StartCatchingCreature - OnSuccess.skip: " + Creature.id + ", " + Creature.name);
                            Destroy(gameObject);
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                    else
                    {
                        SmartCoroutine.Start(this, StartZoomIn(catchingCreature));
                    }
                })
                .OnFail(error =>
                {
                    _starting = false;
                    try
                    {
                        Debug.Log("StartCatchingCreature - OnFail.skip: " + Creature.id + ", " + Creature.name);
                        Destroy(gameObject);
                    }
                    catch (System.Exception)
                    {
                    }
                });
        }

        protected void Update()
        {
            // A ttl of zero or less never expires. With liveFrom 100 and ttl 30, removal starts
            // once real time passes 130.
            if (Creature.ttl > 0 && liveFrom + Creature.ttl < Time.realtimeSinceStartup)
            {
                Debug.Log("live from = " + liveFrom + ", ttl = " + Creature.ttl + ", now = " + Time.realtimeSinceStartup);
                WorldContext.i.creatureController.RemoveCreature(Creature.id);
            }
        }

        private IEnumerator StartZoomIn(FCatchingCreature catchingCreature)
        {
            Vector3 avatarPos = WorldContext.i.avatar.transform.position;
            Vector2 dirAvatarCreature = transform.position.ToVector2xz() - avatarPos.ToVector2xz();

            // The horizontal offset is the gap between the start camera distance and the catching
            // distance: 60 and 20 give 40 either way round.
            float distance = System.Math.Abs(catchingCreature.catching.startCamPosDistance - catchingCreature.catching.distance);

            Vector2 maxDir = dirAvatarCreature.normalized * distance;

            // Offsets shrink as the catching scale grows. A scale of 3 gives 15 / 3 = 5, which
            // multiplies both the camera offset and the look-at height.
            float scale = 15 / catchingCreature.catching.scale;
            Vector3 endCamPos = transform.position - maxDir.ToVector3xz(-catchingCreature.catching.startCamPosHeight) * scale;

            Vector3 lookAt = transform.position + Vector3.up * catchingCreature.catching.lookAtHeight * scale;

            // Marks the zoom so OnDestroy can release the camera if the creature is destroyed
            // mid-zoom.
            _isZooming = true;
            yield return ZoomIn(lookAt, endCamPos);
            _isZooming = false;

            GameContext.i.ShowScreen(Prefabs.screen.gotcha, screen =>
            {
                // Orbit is enabled before the catching controller is prepared with the server's
                // catch data and this wild creature.
                WorldContext.i.goOrbit.orbitEnabled = true;
                screen.GetComponent<CatchCreatureController>().Prepare(catchingCreature, Creature);
            }, screen =>
            {
            });
        }

        private void OnDestroy()
        {
            if (_isZooming)
            {
                GameContext.CameraMoving = false;
                Camera.main.GetComponent<CameraControl>().ExitZoom();
            }
        }
    }
}
