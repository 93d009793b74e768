using ElriVex.Controller.Avatar;
using ElriVex.Main;
using ElriVex.Serializer;
using Gen;

namespace ElriVex.Command
{
    public class FUserInfo : FBaseItemUpdate
    {
        public string userId;
        public string nickname;
        public int avatarAppearanceDetails;
        public AllianceType? alliance;
        public int newLicense;

        /// <summary>
        /// The avatar on the map and in the small panel follow the stored appearance, a shown
        /// account screen the nickname.
        /// </summary>
        public override void Handle()
        {
            UserProfile.userInfo = this;
            WorldContext.i.avatarController.UpdateView(avatarAppearanceDetails);
            WorldContext.i.AvaSmallPanel.UpdateView(avatarAppearanceDetails);
            var account = UnityEngine.Object.FindObjectOfType<Screens.AccountPanelScreen>();
            if (account != null) account.userName.text = nickname;
        }

        /// <summary>
        /// Bit 0 of the packed appearance is the gender, bits 1-2 the race.
        /// </summary>
        public static AvatarAppearType GetAvatarAppearType(int avatarAppearanceDetails)
        {
            return GetAvatarAppearType(avatarAppearanceDetails & 0x01, avatarAppearanceDetails >> 1 & 0x03);
        }

        /// <summary>
        /// Race 0 is the mage and any other race the assassin; gender 0 is male.
        /// </summary>
        public static AvatarAppearType GetAvatarAppearType(int gender, int race)
        {
            if (race == 0)
            {
                return gender == 0 ? AvatarAppearType.MageMale : AvatarAppearType.MageFemale;
            }
            return gender == 0 ? AvatarAppearType.AssasinMale : AvatarAppearType.AssasinFemale;
        }

        public override void ReadExternal(FInputStream stream)
        {
            base.ReadExternal(stream);
            userId = stream.ReadUtfString();
            nickname = stream.ReadUtfString();
            avatarAppearanceDetails = stream.ReadInt32();
            alliance = (AllianceType?)stream.ReadDynamicObject();
            newLicense = stream.ReadInt32();
        }

        public override void WriteExternal(FOutputStream stream)
        {
            base.WriteExternal(stream);
            stream.WriteUtfString(userId);
            stream.WriteUtfString(nickname);
            stream.WriteInt32(avatarAppearanceDetails);
            stream.WriteDynamicObject(alliance);
            stream.WriteInt32(newLicense);
        }
    }
}
