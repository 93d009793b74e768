/*
 * State of one pitstop: who set the lure, how long it has left, an optional personalized kind and
 * a cooldown flag. The nullable kind goes through the dynamic-object path; the other fields use
 * typed reads, in the same order both ways.
 */
using ElriVex.Serializer;
using Gen;

namespace ElriVex.Command
{
    public class FPitstop : FObject
    {
        public string lureBy;
        public float lureTimeLeft;
        public PersonalizedStop? personalized;
        public bool cooldown;

        public void ReadExternal(FInputStream stream)
        {
            lureBy = stream.ReadUtfString();
            lureTimeLeft = stream.ReadFloat();
            personalized = (PersonalizedStop?)stream.ReadDynamicObject();
            cooldown = stream.ReadBoolean();
        }

        public void WriteExternal(FOutputStream stream)
        {
            stream.WriteUtfString(lureBy);
            stream.WriteFloat(lureTimeLeft);
            stream.WriteDynamicObject(personalized);
            stream.WriteBoolean(cooldown);
        }
    }
}
