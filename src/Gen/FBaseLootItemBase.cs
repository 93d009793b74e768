/*
 * Holds a quantity sent as one int. The methods are virtual, so subclasses can append fields after
 * qty.
 */
using ElriVex.Serializer;


namespace Gen {
public abstract class FBaseLootItemBase : FObject {
	public int qty;

	public virtual void ReadExternal(FInputStream stream) {
		qty = stream.ReadInt32();
	}

	public virtual void WriteExternal(FOutputStream stream) {
		stream.WriteInt32(qty);
	}
}}
