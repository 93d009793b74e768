/*
 * Empty methods: the type reads and writes nothing itself.
 */
using ElriVex.Serializer;


namespace Gen {
public abstract class FHatchingResultBase : FObject {
	public void ReadExternal(FInputStream stream) {
	}

	public void WriteExternal(FOutputStream stream) {
	}
}}
