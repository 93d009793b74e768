/*
 * Chest on the map. A tap puts the chest controller into pick mode, and that step's callback zooms
 * the camera onto the chest and then opens the chest panel. Picking the chest hides it.
 */
using System.Collections;
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Main;
using GoShared;
using UnityEngine;
using UnityEngine.EventSystems;
using Util;

namespace ElriVex.Data
{
    public class ChestData : ZoomInData, IPointerClickHandler
    {
        public FChest chest;
        private bool isZooming;

        private bool isFirstTime = true;

        public void OnPointerClick(PointerEventData eventData)
        {
            WorldContext.i.chestController.EnterPickMode(gameObject, () =>
            {
                SmartCoroutine.Start(this, StartZoomIn());
            });
        }

        public IEnumerator StartZoomIn()
        {
            Vector3 avatarPos = WorldContext.i.avatar.transform.position;
            Vector2 dirAvatarChest = transform.position.ToVector2xz() - avatarPos.ToVector2xz();

            // On the horizontal plane the camera ends 40 units from the chest on the avatar's
            // side, aimed at a point 15 units above the chest.
            Vector2 maxDir = dirAvatarChest.normalized * 40f;
            Vector3 endCamPos = transform.position -  maxDir.ToVector3xz(-20f);

            Vector3 lookAt = transform.position + Vector3.up * 15f;

            // Marks a zoom in progress so OnDestroy can release the camera if the chest is
            // destroyed mid-zoom.
            isZooming = true;
            yield return ZoomIn(lookAt, endCamPos);
            isZooming = false;

            WorldContext.i.ChestPanel.ShowChest(this.gameObject, (isPick) =>
            {
                WorldContext.i.chestController.ExitPickMode();
                if (isPick)
                {
                    // A picked chest is only deactivated, not destroyed.
                    gameObject.SetActive(false);
                }
            });
        }

        private void OnDestroy()
        {
            if (isZooming)
            {
                GameContext.CameraMoving = false;
                Camera.main.GetComponent<CameraControl>().ExitZoom();
            }
        }

        private void OnEnable()
        {
            // The first enable is skipped. Every later enable, such as after being hidden, sets
            // the animator's FirstTime parameter to false.
            if (isFirstTime)
            {
                isFirstTime = false;
                return;
            }

            GetComponentInChildren<Animator>().SetBool("FirstTime", false);
        }
    }
}
