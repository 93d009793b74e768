/*
 * Both methods are empty, so an instance adds no fields to the stream.
 */
using ElriVex.Serializer;


namespace Gen {
public abstract class FClientInfoBase : FObject {
	public void ReadExternal(FInputStream stream) {
	}

	public void WriteExternal(FOutputStream stream) {
	}
}}
