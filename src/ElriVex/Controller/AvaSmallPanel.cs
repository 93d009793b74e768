/*
 * Small avatar HUD panel. From one FAvaUpdate, ServerUpdate fills the level, an account experience
 * ring with a marker on its edge, the buddy model and its walking-progress ring, and the
 * leave-dungeon button. UpdateView rebuilds the avatar model only when the appearance value
 * changes. The remaining methods are button handlers that open screens or leave the dungeon.
 */
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Component.Widget;
using ElriVex.Main;
using ElriVex.Screens;
using Service;
using ElriVex.UI;
using Gen;
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.Controller
{
    public class AvaSmallPanel : MonoBehaviour
    {
        public Text levelText;
        public LeaveDungeonButton leaveDungeonPanel;
        public Image accountExpFiller;
        public RectTransform accountExpMarker;
        public GameObject buddyPanel;
        public Image buddyProgressFiller;
        public RectTransform buddyProgressMarker;
        public GameObject buddyContainer;
        public GameObject avatarContainer;
        public GameObject debugButton;

        private CreatureWrapper _buddyModel;

        private const int AccountMarkerRadius = 96;
        private const int AccountMarkerYdelta = 0;
        private const float MinExpFiller = 0.21f;
        private const float MaxExpFiller = 0.8f;
        private const float MinBuddyFiller = 0.065f;
        private const float MaxBuddyFiller = 0.665f;
        private const int BuddyMarkerRadius = 45;

        protected void Awake()
        {
            // The debug button shows only in the test environment; the leave-dungeon button stays
            // hidden until an update reports InDungeon.
            debugButton.SetActive(Options.IsTestEnv);
            leaveDungeonPanel.Toogle(false);
        }

        public void ServerUpdate(FAvaUpdate avatar)
        {
            gameObject.SetActive(true);
            levelText.text = avatar.level.ToString();
            // The marker sits on a circle of radius 96 at angle -2π·fill - π/2. Fill 0 puts it at
            // (0, -96), and growing fill moves it clockwise, so fill 0.25 gives (-96, 0).
            accountExpFiller.fillAmount = CalcAccountFiller(avatar.exp);
            accountExpMarker.anchoredPosition = new Vector2(
                AccountMarkerRadius * Mathf.Cos(accountExpFiller.fillAmount * Mathf.PI * -2 - Mathf.PI / 2),
                AccountMarkerRadius * Mathf.Sin(accountExpFiller.fillAmount * Mathf.PI * -2 - Mathf.PI / 2));

            // buddy model
            if (avatar.buddy != null)
            {
                var type = avatar.buddy.creature;

                // create new model
                if (_buddyModel == null || _buddyModel.type != type)
                {
                    buddyContainer.ClearChildren();
                    if (GameContext.i.buddyPositionSettings.ContainsKey(type.ToString()))
                    {
                        buddyContainer.transform.localPosition = GameContext.i.buddyPositionSettings[type.ToString()].pos;
                        buddyContainer.transform.localScale = Vector3.one * GameContext.i.buddyPositionSettings[type.ToString()].scale;
                    }
                    else
                    {
                        Debug.LogWarning("No position for small buddy " + type);
                        buddyContainer.transform.localPosition = new Vector3(0, -.7f, 1.934f);
                        buddyContainer.transform.localScale = Vector3.one;
                    }
                    _buddyModel = Prefabs.creatures.InstantiateCreature(type, buddyContainer);
                    _buddyModel.SetLayersRecursively("BuddySmall");
                }

                buddyPanel.gameObject.SetActive(true);
                // The walked share is mapped into the ring's visible arc. The marker uses radius
                // 45 at angle 2π·fill + π, starting at (-45, 0) and moving counterclockwise.
                buddyProgressFiller.fillAmount = CalcBuddyFiller(avatar.buddy.currentWalkedF / avatar.buddy.distanceForCandies);
                buddyProgressMarker.anchoredPosition = new Vector2(
                    BuddyMarkerRadius * Mathf.Cos(buddyProgressFiller.fillAmount * Mathf.PI * 2 + Mathf.PI),
                    BuddyMarkerRadius * Mathf.Sin(buddyProgressFiller.fillAmount * Mathf.PI * 2 + Mathf.PI));
            }
            else
            {
                buddyPanel.gameObject.SetActive(false);
            }

            leaveDungeonPanel.Toogle(avatar.InDungeon);
        }

        /// <summary>
        /// Maps 0..1 onto 0.21..0.8 of the ring, so 0.5 gives 0.505.
        /// </summary>
        private static float CalcAccountFiller(float percent)
        {
            return MinExpFiller + (MaxExpFiller - MinExpFiller) * percent;
        }

        /// <summary>
        /// Maps 0..1 onto 0.065..0.665, so 0.5 gives 0.365.
        /// </summary>
        private static float CalcBuddyFiller(float percent)
        {
            return MinBuddyFiller + (MaxBuddyFiller - MinBuddyFiller) * percent;
        }

        /// <summary>
        /// Last built appearance. The -1 start makes the first call build, though a first call with
        /// -1 builds nothing.
        /// </summary>
        private int _appearDetails = -1;

        /// <summary>
        /// Hero model instantiation
        /// </summary>
        public void UpdateView(int appearDetails)
        {
            if (_appearDetails == appearDetails)
                return;

            _appearDetails = appearDetails;

            avatarContainer.ClearChildren();
            // The avatar type comes from the appearance value. The prefab must have an
            // AvatarItemSetup among its children, which styles the model and supplies the
            // container's position.
            var model = Prefabs.creatures.InstantiateAvatarByType(FUserInfo.GetAvatarAppearType(appearDetails), avatarContainer.transform);
            var avatarSetup = model.GetComponentInChildren<AvatarItemSetup>();
            avatarSetup.UpdateStyle(appearDetails);
            model.SetLayersRecursively("AvatarSmall");
            avatarContainer.transform.localPosition = avatarSetup.smallPanelPos;
        }

        public void OpenAvatarPanel()
        {
            // Opens the debug panel.
            GameContext.i.DebugPanel.Show();
        }

        public void LeaveDungeon()
        {
            WorldContext.i.dungeonController.LeaveDungeon();
        }

        public void OpenAccountScreen()
        {
            // The account screen opens only when a sudden dialog is allowed; it is prepared with
            // false, and the second callback does nothing.
            if (GameContext.i.CanShowSuddenDialog())
            {
                GameContext.i.ShowScreen(Prefabs.screen.account, screen =>
                {
                    screen.GetComponent<AccountPanelScreen>().Prepare(false);
                }, screen => { });
            }
        }
    }
}
