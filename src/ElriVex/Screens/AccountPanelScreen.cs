/*
 * Shows the player's account view. Prepare rebuilds the avatar model from the stored appearance
 * and gives it a collider and a heavily damped, gravity-free rigidbody. It places the buddy
 * creature beside the avatar and reuses the buddy model while its type is unchanged. It then fills
 * the name, level, experience, registration date, distance and alliance visuals from UserProfile.
 * The distance text also updates from AVATAR_UPDATE events. The remaining methods open or close
 * the options menu and hand off to other panels or screens through GameContext.
 */
using System;
using ElriVex.Component;
using ElriVex.Component.Audio;
using ElriVex.Component.Localization;
using ElriVex.Command;
using ElriVex.Controller;
using ElriVex.Controller.Avatar;
using ElriVex.Data;
using ElriVex.Main;
using ElriVex.UI;
using Gen;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Util;

namespace ElriVex.Screens
{
    public class AccountPanelScreen : ScreenBehavior
    {
        public AdditionalOptionsPanel menu;
        public GameObject buddyConainer;
        public GameObject avatarPosWithBuddy;
        public GameObject avatarContainer;

        public GameObject backgroundBlue;
        public GameObject backgroundRed;
        public GameObject clanLogoBlue;
        public GameObject clanLogoRed;

        public Text userName;
        public Text userLevel;

        public Image progressFiller;
        public Text progressValue;
        public Text distancePassed;
        public Text date;

        /// <summary>
        /// Subscribed in Start, so distance updates are applied even while the screen is hidden;
        /// unsubscribed in OnDestroy.
        /// </summary>
        protected void Start()
        {
            EventBus.AVATAR_UPDATE.Subscribe(UpdateDistance);
        }

        protected void OnDestroy()
        {
            EventBus.AVATAR_UPDATE.Unsubscribe(UpdateDistance);
        }

        /// <summary>
        /// Buddy model kept between Prepare calls, so the same buddy type is not instantiated
        /// again.
        /// </summary>
        CreatureWrapper _creatureModel = null;

        public void Prepare(bool silent)
        {
            FAvaUpdate avaUpdate = UserProfile.avaUpdate;

            // The avatar is rebuilt on every Prepare, unlike the buddy.
            avatarContainer.ClearChildren();
            AvatarAppearType type = FUserInfo.GetAvatarAppearType(
                UserProfile.userInfo.avatarAppearanceDetails
            );

            GameObject ava = Prefabs.creatures.InstantiateAvatarByType(type, avatarContainer.transform);
            ava.SetLayersRecursively("CreatureDetails");
            ava.GetComponent<AvatarItemSetup>().UpdateStyle(UserProfile.userInfo.avatarAppearanceDetails);

            // Capsule 2.26 high with radius 0.34, centred 0.85 above the model's origin.
            var collider = ava.AddComponent<CapsuleCollider>();
            collider.height = 2.26f;
            collider.radius = 0.34f;
            collider.center = new Vector3(0,0.85f,0);

            // With no gravity and a drag of 100, any motion dies out quickly. X and Y position and
            // X rotation are frozen, leaving Z movement and Y and Z rotation.
            var rb = ava.AddComponent<Rigidbody>();
            rb.useGravity = false;
            rb.drag = 100;
            rb.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY |
                             RigidbodyConstraints.FreezeRotationX;

            var buddy = avaUpdate.buddy;
            if (buddy == null)
            {
                buddyConainer.ClearChildren();
                // Without a buddy, the avatar returns to the container's local origin.
                avatarContainer.transform.localPosition = Vector3.zero;
            }
            else
            {
                avatarContainer.transform.localPosition = avatarPosWithBuddy.transform.localPosition;
                // Re-creates the buddy only when there is none yet or its creature type differs.
                if (_creatureModel == null || _creatureModel.type != buddy.creature)
                {
                    buddyConainer.ClearChildren();
                    _creatureModel = Prefabs.creatures.InstantiateCreature(buddy.creature, buddyConainer,
                        (GameObject creature, bool loaded) =>
                        {
                            // The rigidbody is added only when the callback reports the model as
                            // loaded.
                            if (loaded)
                            {

                                var creatureRb = creature.AddComponent<Rigidbody>();
                                creatureRb.useGravity = false;
                                creatureRb.drag = 100;
                                creatureRb.constraints = RigidbodyConstraints.FreezePositionX |
                                                         RigidbodyConstraints.FreezePositionY |
                                                         RigidbodyConstraints.FreezeRotationX;
                            }
                        });
                    _creatureModel.SetLayersRecursively("CreatureDetails");
                }
            }


            // exp is used directly as the fill fraction, and Unity clamps fillAmount to the range
            // 0 to 1.
            progressFiller.fillAmount = avaUpdate.exp;
            userName.text = UserProfile.userInfo.nickname;
            userLevel.text = LocalizationManager.GetLocalizedValue(
                "key.account.userLevel", avaUpdate.level
            );
            // Hidden when nextLevelExperience is 0 or less. Otherwise it shows, for example, "350
            // / 1000 XP".
            progressValue.gameObject.SetActive(avaUpdate.nextLevelExperience > 0);
            if (progressValue.gameObject.activeSelf)
            {
                progressValue.text =
                    avaUpdate.currentExperience + " / " + avaUpdate.nextLevelExperience + " XP";
            }

            date.text =
                LocalizationManager.GetLocalizedValue(
                    "key.acount.registerDate", avaUpdate.registerDate.MilisecondsToDatetime().ToDateString()
                );
            UpdateDistance(avaUpdate);

            // Passing silent skips the opening sound, for example when refreshing without a
            // visible open.
            if (!silent)
            {
                SoundManager.PlaySound(SoundResources.screen_open);

            }

            // With no alliance, the blue background shows but no logo does. RED shows the red
            // background and the red logo.
            backgroundBlue.SetActive(!UserProfile.userInfo.alliance.HasValue || UserProfile.userInfo.alliance == AllianceType.BLUE);
            backgroundRed.SetActive(UserProfile.userInfo.alliance.HasValue && UserProfile.userInfo.alliance == AllianceType.RED);

            clanLogoBlue.SetActive(UserProfile.userInfo.alliance.HasValue && UserProfile.userInfo.alliance == AllianceType.BLUE);
            clanLogoRed.SetActive(UserProfile.userInfo.alliance.HasValue && UserProfile.userInfo.alliance == AllianceType.RED);
        }

        /// <summary>
        /// Also called from the AVATAR_UPDATE event, hence the null check. The value is divided by
        /// 1000 and rounded to two decimals, so 1234 shows as 1.23.
        /// </summary>
        void UpdateDistance(FAvaUpdate ava)
        {
            if (distancePassed != null)
            {
                distancePassed.text = LocalizationManager.GetLocalizedValue(
                    "key.account.totalDistance", Math.Round(ava.totalDistanceF / 1000f, 2)
                );
            }
        }

        public void Close()
        {
            menu.Hide();
            GameContext.i.ShowWorldScreen(true);
            SoundManager.PlaySound(SoundResources.click);
        }

        public void ShowMenu()
        {
            menu.Show();

            SoundManager.PlaySound(SoundResources.list_open);
        }

        public void CloseMenu()
        {
            CloseMenu(false);
        }

        /// <summary>
        /// The public overload always plays the hide animation. Both overloads play the close
        /// sound.
        /// </summary>
        private void CloseMenu(bool skipMenuAnim)
        {
            menu.Hide(skipMenuAnim);
            SoundManager.PlaySound(SoundResources.list_close);
        }

        public void ShowArtifacts()
        {
            GameContext.i.ArtifactsPanel.OpenPanel();
            CloseMenu();
        }

        public void ShowJournal()
        {
            GameContext.i.JournalPanel.Show();
            CloseMenu();
        }
        
        public void ShowBuddy()
        {
            // Order: close the menu, hide this screen, then fade in the buddy panel.
            CloseMenu();
            gameObject.SetActive(false);
            GameContext.i.BuddyPanel.ShowWithFadeEffect();
        }

        public void ShowStyle()
        {
            // The first callback prepares the customization screen; the second is empty.
            GameContext.i.ShowScreen(Prefabs.screen.avatarCustomization, (screen) =>
            {
                screen.GetComponent<AvatarCustomizationScreen>().Prepare();
            }
            , screen => { });
        }

        public override bool IsDestroyable()
        {
            return true;
        }
    }
}
