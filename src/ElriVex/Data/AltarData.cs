/*
 * Altar building on the map: it hides itself while the player is out of range unless the player
 * owns it, and on tap fetches the altar details, first asking for a password when the altar
 * belongs to someone else and is not shared with an empty password.
 */
using ElriVex.Command;
using ElriVex.Controller;
using ElriVex.Main;
using ElriVex.UI;
using UnityEngine.EventSystems;
using Util;

namespace ElriVex.Data
{
    public class AltarData : BuildingData
    {
        private bool prevIsTooFar;
        public const string ALTAR_PASSWORD_HASH_SALT = "ALTAR_PASSWORD_HASH_SALT_PLACEHOLDER";

        protected void Start()
        {
            // Checks the distance once a second, starting one second after Start.
            InvokeRepeating("UpdateTooFarState", 1f, 1f);
        }

        private void UpdateTooFarState()
        {
            if (building != null && prevIsTooFar != isTooFar())
            {
                // This branch runs only when the stored state differs from the new result, so
                // flipping it is the same as assigning the new distance state.
                prevIsTooFar = !prevIsTooFar;
                onTooFarChanged(prevIsTooFar);
            }
        }

        private void onTooFarChanged(bool tooFar)
        {
            UpdateState(building);
        }



        public override void OnPointerClick(PointerEventData eventData)
        {

            if (building.altar.ownerId != UserProfile.userInfo.userId && !building.altar.sharedWithEmptyPassword)
            {
                WorldContext.i.PasswordDialog.Show();
                // The callback is set after Show and reads whatever the input field holds when the
                // dialog closes.
                WorldContext.i.PasswordDialog.onClose = () =>
                {
                    OpenAltar(WorldContext.i.PasswordDialog.passwordInputField.text);
                };
            }
            else
            {
                OpenAltar(null);
            }
        }

        protected override void UpdateState(FBuilding newBuilding)
        {
            // Owners always see their altar, and other players see it only while within activation
            // radius.
            gameObject.SetActive(!prevIsTooFar || newBuilding.altar.ownerId == UserProfile.userInfo.userId);
        }

        private bool isTooFar()
        {
            return GameContext.i.locationManager.isFartherThanActivationRadius(building.coords.toGroundLevel());
        }


        private void OpenAltar(string password)
        {
            // An empty password sends a null hash. Otherwise the constant is prepended to the
            // password and the result is hashed with MD5.
            string passwordHash = string.IsNullOrEmpty(password) ? null : MD5.Hash(ALTAR_PASSWORD_HASH_SALT + password);

            Service.Services.magic.GetAltarDetailsV2(new FBuildingRequest(building.id, building.coords, null), passwordHash).OnSuccess(update =>
            {
                // Only the first FAltarDetails item in the update is used, and nothing opens
                // without one.
                var altarDetails = update.items.Find(i => i is FAltarDetails) as FAltarDetails;
                if (altarDetails != null)
                {
                    GameContext.i.FlashingPanelChange(() => { WorldContext.i.AltarDialog.ShowWithDetails(passwordHash, altarDetails); });
                }
            }).OnFail(FadeNotification.ShowError);
        }
    }
}
