/*
 * Stop, dungeon stop or portal on the map. A tap on a portal leaves the current dungeon or, when
 * in range, asks to enter the portal's dungeon, while other types start the building controller's
 * pick mode. UpdateState creates the portal model on demand, swaps the stop and portal models as
 * the type changes, adds or removes lure particles and drives the stop's charge and cooldown
 * animation.
 */
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Component.Localization;
using ElriVex.Main;
using ElriVex.UI;
using Gen;
using UnityEngine;
using UnityEngine.EventSystems;
using Util;

namespace ElriVex.Data
{
    public class PitstopData : BuildingData
    {
        public GameObject stop;
        public GameObject portal;
        public GameObject lureParticles;
        public float lureTimeFinish;
        private GameObject lureParticlesObject;
        private GameObject portalObject;
        private StopAnimController animController;

        public override void OnPointerClick(PointerEventData eventData)
        {
            if (!GameContext.i.CanShowSuddenDialog())
            {
                return;
            }

            // Leaving a dungeon needs neither GPS nor range, so it is checked before both.
            if (building.type == BuildingType.PORTAL 
                && UserProfile.avaUpdate.InDungeon)
            {
                WorldContext.i.dungeonController.LeaveDungeon();
                return;
            }

            if (!WorldContext.i.IsGpsAvailable())
            {
                return;
            }

            if (building.type == BuildingType.PORTAL)
            {
                // Range is the world distance between this object and the avatar, compared against
                // the activation radius.
                float distance = Vector3.Distance(gameObject.transform.position, WorldContext.i.avatarController.transform.position);
                if (distance > UserProfile.avaUpdate.activationRadius)
                {
                    FadeNotification.ShowError(LocalizationManager.GetLocalizedValue("key.error.portalTooFarAway"));
                    return;
                }

                // Only this path passes the dungeon id, and the use request is sent only after the
                // player confirms.
                FBuildingRequest request = new FBuildingRequest(building.id, building.coords, building.dungeonId);
                ModalDialog.Show(LocalizationManager.GetLocalizedValue("key.modal.doYouWantToEnterDungeon"),
                    () => TryUseBuilding(request));
                return;
            }

            SmartCoroutine.Start(this, WorldContext.i.buildingController.EnterPickMode(gameObject));
        }

        protected override void UpdateState(FBuilding newBuilding)
        {
            // The portal model is instantiated once, when the first portal state arrives, and is
            // only toggled after that.
            if (portalObject == null && newBuilding.type == BuildingType.PORTAL)
            {
                portalObject = gameObject.InstantiateChild(portal);
            }

            // The building field still holds the previous state here, because SetState assigns it
            // after UpdateState.
            if (building != null)
            {
                UpdateBuildingType(building.type, newBuilding.type);
            }
            else if (newBuilding.type == BuildingType.PORTAL)
            {
                // A first state of type portal hides the stop model. The pointer is repositioned
                // because its height depends on whether the portal is visible.
                stop.SetActive(false);
                UpdateCreaturePointerPosition();
            }

            // Lure particles are created once under the stop model when lureBy is set and
            // destroyed when it clears. For example, 90 s left at real time 1000 gives a
            // lureTimeFinish of 1090.
            if (newBuilding.pitstop != null && newBuilding.pitstop.lureBy != null && lureParticlesObject == null)
            {
                lureParticlesObject = stop.InstantiateChild(lureParticles);
                lureParticlesObject.SetActive(true);
                if (newBuilding.pitstop.lureTimeLeft > 0)
                {
                    lureTimeFinish = Time.realtimeSinceStartup +newBuilding.pitstop.lureTimeLeft;
                }
            }
            else if(newBuilding.pitstop != null && newBuilding.pitstop.lureBy == null && lureParticlesObject != null)
            {
                Destroy(lureParticlesObject);
            }

            if (newBuilding.type == BuildingType.STOP || newBuilding.type == BuildingType.DUNGEON_STOP)
            {
                if (newBuilding.pitstop != null)
                {
                    // The animation controller is looked up on the first stop state that carries
                    // pitstop data and is reused after that.
                    if (animController == null)
                    {
                        animController = GetComponentInChildren<StopAnimController>();
                    }
                    animController.SetChargeEffect(newBuilding.pitstop.personalized);
                    animController.SetCooldown(newBuilding.pitstop.cooldown, false);
                }
            }
        }

        protected override int GetCreaturePointerElevation()
        {
            // A visible portal raises the pointer to 80, above the 40 used otherwise.
            return portalObject != null && portalObject.activeSelf ? 80 : 40;
        }

        private void UpdateBuildingType(BuildingType oldType, BuildingType newType)
        {
            // Transitions other than the three below leave the models as they are.
            if (oldType == BuildingType.STOP && newType == BuildingType.PORTAL)
            {
                stop.SetActive(false);
                portalObject.SetActive(true);
                UpdateCreaturePointerPosition();
            }
            else if (oldType == BuildingType.PORTAL && newType == BuildingType.STOP)
            {
                stop.SetActive(true);
                portalObject.SetActive(false);
                UpdateCreaturePointerPosition();
            }
            else if (oldType == BuildingType.PORTAL && newType == BuildingType.PORTAL)
            {
                stop.SetActive(false);
                portalObject.SetActive(true);
                UpdateCreaturePointerPosition();
            }
        }
    }

}
