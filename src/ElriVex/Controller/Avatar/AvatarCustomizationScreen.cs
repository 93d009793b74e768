/*
 * Screen that hosts avatar customization: Initialize sets up the AvatarPlayerSetup child, Prepare
 * loads the profile's packed appearance into it, and the screen reports itself destroyable.
 */
using ElriVex.Main;

namespace ElriVex.Controller.Avatar
{
    public class AvatarCustomizationScreen : ScreenBehavior
    {
        public void Initialize()
        {
            GetComponentInChildren<AvatarPlayerSetup>().Initialize();
        }
        
        public void Prepare()
        {
            GetComponentInChildren<AvatarPlayerSetup>().SetupAvatar(UserProfile.userInfo.avatarAppearanceDetails);
        }
        
        public override bool IsDestroyable()
        {
            return true;
        }
    }
}
