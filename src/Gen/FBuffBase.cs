/*
 * Round-trips one buff: its type and three 64-bit time values.
 */
using ElriVex.Serializer;


namespace Gen {
public abstract class FBuffBase : FObject {
	public BuffType buffType;
	public long timeLeft;
	public long duration;
	public long timeToActivation;

	public void ReadExternal(FInputStream stream) {
		buffType = (BuffType)stream.ReadEnum(typeof(BuffType));
		// timeLeft, duration and timeToActivation share a type, so a reorder on one side would
		// swap them without any read error.
		timeLeft = stream.ReadInt64();
		duration = stream.ReadInt64();
		timeToActivation = stream.ReadInt64();
	}

	public void WriteExternal(FOutputStream stream) {
		stream.WriteEnum(buffType);
		stream.WriteInt64(timeLeft);
		stream.WriteInt64(duration);
		stream.WriteInt64(timeToActivation);
	}
}}
