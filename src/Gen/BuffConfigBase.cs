/*
 * Serializes a buff's type, duration in milliseconds and percent value. The stream order is
 * duration, type, then value, which differs from the field order, and both methods must keep the
 * same order.
 */
using ElriVex.Serializer;


namespace Gen {
public abstract class BuffConfigBase : FObject {
	public BuffType type;
	public long durationMs;
	public int valuePercent;

	public void ReadExternal(FInputStream stream) {
		durationMs = stream.ReadInt64();
		type = (BuffType)stream.ReadEnum(typeof(BuffType));
		valuePercent = stream.ReadInt32();
	}

	public void WriteExternal(FOutputStream stream) {
		stream.WriteInt64(durationMs);
		stream.WriteEnum(type);
		stream.WriteInt32(valuePercent);
	}
}}
