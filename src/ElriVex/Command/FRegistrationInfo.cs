/*
 * Registration data sent as five UTF strings: the kind of registration, social id, email, gender
 * and age. The fields are written and read in that order.
 */
using ElriVex.Serializer;

namespace ElriVex.Command
{
    public class FRegistrationInfo : FObject
    {
        public string regType;
        public string socialId;
        public string email;
        public string gender;
        public string age;

        /// <summary>
        /// Leaves every field null until ReadExternal or the caller sets them.
        /// </summary>
        public FRegistrationInfo()
        {
        }

        /// <summary>
        /// Sets only the registration kind; the other four fields stay null.
        /// </summary>
        public FRegistrationInfo(string regType)
        {
            this.regType = regType;
        }

        public void ReadExternal(FInputStream stream)
        {
            regType = stream.ReadUtfString();
            socialId = stream.ReadUtfString();
            email = stream.ReadUtfString();
            gender = stream.ReadUtfString();
            age = stream.ReadUtfString();
        }

        public void WriteExternal(FOutputStream stream)
        {
            stream.WriteUtfString(regType);
            stream.WriteUtfString(socialId);
            stream.WriteUtfString(email);
            stream.WriteUtfString(gender);
            stream.WriteUtfString(age);
        }
    }
}
