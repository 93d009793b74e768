/*
 * Serializes a creature request: an id string and a veryFirst flag, read in the order they are
 * written.
 */
using ElriVex.Serializer;


namespace Gen {
public abstract class FCreatureRequestBase : FObject {
	public string id;
	public bool veryFirst;

	public void ReadExternal(FInputStream stream) {
		id = stream.ReadUtfString();
		veryFirst = stream.ReadBoolean();
	}

	public void WriteExternal(FOutputStream stream) {
		stream.WriteUtfString(id);
		stream.WriteBoolean(veryFirst);
	}
}}
