/*
 * Serializes a creature being caught: id, type, cp, candy type, its catching config, a dictionary
 * of item counts, a storage-full flag, an optional feed item and the feed time left.
 */
using System.Collections.Generic;
using ElriVex.Serializer;
using ElriVex.Command;


namespace Gen {
public abstract class FCatchingCreatureBase : FObject {
	public string id;
	public CreatureType name;
	public int cp;
	public CreatureType candyType;
	public FCatchingConfig catching;
	public Dictionary<ItemType, int> items;
	public bool isCreatureStorageFull;
	public ItemType? feedFoodType;
	public long feedLeftTime;

	public void ReadExternal(FInputStream stream) {
		id = stream.ReadUtfString();
		name = (CreatureType)stream.ReadEnum(typeof(CreatureType));
		cp = stream.ReadInt32();
		candyType = (CreatureType)stream.ReadEnum(typeof(CreatureType));
		catching = (FCatchingConfig)stream.ReadDynamicObject();
		items = (Dictionary<ItemType, int>)stream.ReadDynamicObject();
		isCreatureStorageFull = stream.ReadBoolean();
		// feedFoodType is nullable; a null object unboxes to a null value.
		feedFoodType = (ItemType?)stream.ReadDynamicObject();
		feedLeftTime = stream.ReadInt64();
	}

	/// <summary>
	/// Writes in the same order ReadExternal reads; feedLeftTime is a long paired with ReadInt64.
	/// </summary>
	public void WriteExternal(FOutputStream stream) {
		stream.WriteUtfString(id);
		stream.WriteEnum(name);
		stream.WriteInt32(cp);
		stream.WriteEnum(candyType);
		stream.WriteDynamicObject(catching);
		stream.WriteDynamicObject(items);
		stream.WriteBoolean(isCreatureStorageFull);
		stream.WriteDynamicObject(feedFoodType);
		stream.WriteInt64(feedLeftTime);
	}
}}
