/*
 * Empty read and write methods mean the type carries no payload of its own.
 */
using ElriVex.Serializer;


namespace Gen {
public abstract class FFeedMonsterResultBase : FObject {
	public void ReadExternal(FInputStream stream) {
	}

	public void WriteExternal(FOutputStream stream) {
	}
}}
