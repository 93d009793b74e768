/*
 * Transfers bag contents: an item list, the allowed size as an int, and locked rune types. Both
 * methods use the order items, allowedItemsSize, lockedRunes.
 */
using System.Collections.Generic;
using ElriVex.Serializer;
using ElriVex.Command;


namespace Gen {
public abstract class FBagUpdateBase : FObject {
	public List<FBagItem> items;
	public int allowedItemsSize;
	public List<ItemType> lockedRunes;

	public void ReadExternal(FInputStream stream) {
		items = (List<FBagItem>)stream.ReadDynamicObject();
		allowedItemsSize = stream.ReadInt32();
		lockedRunes = (List<ItemType>)stream.ReadDynamicObject();
	}

	public void WriteExternal(FOutputStream stream) {
		stream.WriteDynamicObject(items);
		stream.WriteInt32(allowedItemsSize);
		stream.WriteDynamicObject(lockedRunes);
	}
}}
