/*
 * Provides empty virtual read and write hooks, so this level contributes no bytes and subclasses
 * override them.
 */
using ElriVex.Serializer;


namespace Gen {
public abstract class FBaseItemUpdateBase : FObject {
	public virtual void ReadExternal(FInputStream stream) {
	}

	public virtual void WriteExternal(FOutputStream stream) {
	}
}}
