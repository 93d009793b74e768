/*
 * Writes ownerId as a length-prefixed string, which may be null, then sharedWithEmptyPassword, and
 * reads them back in the same order.
 */
using ElriVex.Serializer;


namespace Gen {
public abstract class FAltarBase : FObject {
	public string ownerId;
	public bool sharedWithEmptyPassword;

	public void ReadExternal(FInputStream stream) {
		ownerId = stream.ReadUtfString();
		sharedWithEmptyPassword = stream.ReadBoolean();
	}

	public void WriteExternal(FOutputStream stream) {
		stream.WriteUtfString(ownerId);
		stream.WriteBoolean(sharedWithEmptyPassword);
	}
}}
