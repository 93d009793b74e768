/*
 * Rebuilds the doll tab from an artifacts update. It replaces the avatar model with one built from
 * the user's current appearance details and dims each artifact set icon unless that set's bonus is
 * active.
 */
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Component.Widget;
using ElriVex.Controller;
using ElriVex.Main;
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.UI
{
    public class DollPanel : TabPanel
    {
        public GameObject avatarContainer;
        public GameObject grid;
        public Image artifactSetFirst;
        public Image artifactSetSecond;

        /// <summary>
        /// White at 15% alpha: the dim tint for set bonuses that are not active.
        /// </summary>
        public static readonly Color Transparent = new Color(1, 1, 1, 0.15f);

        public void Prepare(FArtifactsUpdate update)
        {
            // Cleared first so that repeated Prepare calls leave a single avatar in the container.
            avatarContainer.ClearChildren();

            var appearType = FUserInfo.GetAvatarAppearType(UserProfile.userInfo.avatarAppearanceDetails);
            var avatar = Prefabs.creatures.InstantiateAvatarByType(appearType, avatarContainer.transform);
            avatar.SetLayersRecursively("CreatureDetails");
            avatar.GetComponent<AvatarItemSetup>().UpdateStyle(UserProfile.userInfo.avatarAppearanceDetails);

            artifactSetFirst.color = update.hasBonusSetFirst ? Color.white : Transparent;
            artifactSetSecond.color = update.hasBonusSetSecond ? Color.white : Transparent;
        }
    }
}
