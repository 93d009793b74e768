/*
 * The result of a nickname check: a nullable error and a suggested nickname. The error goes
 * through the dynamic-object path and the suggestion as a UTF string, in the same order for
 * reading and writing.
 */
using ElriVex.Serializer;
using Gen;

namespace ElriVex.Command
{
    public class FNicknameValidationResult : FObject
    {
        public FNicknameValidationError? error;
        public string suggestedNickname;

        public void ReadExternal(FInputStream stream)
        {
            error = (FNicknameValidationError?)stream.ReadDynamicObject();
            suggestedNickname = stream.ReadUtfString();
        }

        public void WriteExternal(FOutputStream stream)
        {
            stream.WriteDynamicObject(error);
            stream.WriteUtfString(suggestedNickname);
        }
    }
}
