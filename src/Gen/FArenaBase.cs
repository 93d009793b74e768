/*
 * Serializes a nullable allianceType as a tagged value, then protectionTtl as a four-byte float,
 * and reads them in the same order.
 */
using ElriVex.Serializer;


namespace Gen {
public abstract class FArenaBase : FObject {
	public AllianceType? allianceType;
	public float protectionTtl;

	public void ReadExternal(FInputStream stream) {
		allianceType = (AllianceType?)stream.ReadDynamicObject();
		protectionTtl = stream.ReadFloat();
	}

	public void WriteExternal(FOutputStream stream) {
		stream.WriteDynamicObject(allianceType);
		stream.WriteFloat(protectionTtl);
	}
}}
