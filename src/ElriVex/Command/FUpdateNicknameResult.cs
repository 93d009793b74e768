/*
 * Result of a nickname change: a validation result plus user info, serialized in that order.
 * Handle only forwards to userInfo.Handle, so validationResult is carried but not acted on here.
 */
using ElriVex.Serializer;

namespace ElriVex.Command
{
    public class FUpdateNicknameResult : FObject
    {
        public FNicknameValidationResult validationResult;
        public FUserInfo userInfo;

        public void Handle()
        {
            userInfo.Handle();
        }

        public void ReadExternal(FInputStream stream)
        {
            validationResult = (FNicknameValidationResult)stream.ReadDynamicObject();
            userInfo = (FUserInfo)stream.ReadDynamicObject();
        }

        public void WriteExternal(FOutputStream stream)
        {
            stream.WriteDynamicObject(validationResult);
            stream.WriteDynamicObject(userInfo);
        }
    }
}
