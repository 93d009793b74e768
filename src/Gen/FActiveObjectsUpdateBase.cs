/*
 * Serializes the counters and cooldowns as fixed-size ints and longs first, then objectList and
 * loot as tagged dynamic values. Reads must match the writes field for field.
 */
using System.Collections.Generic;
using ElriVex.Serializer;
using ElriVex.Command;


namespace Gen {
public abstract class FActiveObjectsUpdateBase : FObject {
	public int libraryQuantity;
	public int arenaQuantity;
	public long libraryWaitCooldown;
	public long libraryTotalCooldown;
	public int libraryRequired;
	public int libraryPoints;
	public int dust;
	public int coins;
	public long timeToNextTributeCollection;
	public long tributeCooldown;
	public List<FActiveObject> objectList;
	public FLoot loot;

	public void ReadExternal(FInputStream stream) {
		libraryQuantity = stream.ReadInt32();
		arenaQuantity = stream.ReadInt32();
		libraryWaitCooldown = stream.ReadInt64();
		libraryTotalCooldown = stream.ReadInt64();
		libraryRequired = stream.ReadInt32();
		libraryPoints = stream.ReadInt32();
		dust = stream.ReadInt32();
		coins = stream.ReadInt32();
		timeToNextTributeCollection = stream.ReadInt64();
		tributeCooldown = stream.ReadInt64();
		// The cast works only if the stream names exactly List<FActiveObject> as its type. A NULL
		// tag leaves objectList null.
		objectList = (List<FActiveObject>)stream.ReadDynamicObject();
		loot = (FLoot)stream.ReadDynamicObject();
	}

	public void WriteExternal(FOutputStream stream) {
		stream.WriteInt32(libraryQuantity);
		stream.WriteInt32(arenaQuantity);
		stream.WriteInt64(libraryWaitCooldown);
		stream.WriteInt64(libraryTotalCooldown);
		stream.WriteInt32(libraryRequired);
		stream.WriteInt32(libraryPoints);
		stream.WriteInt32(dust);
		stream.WriteInt32(coins);
		stream.WriteInt64(timeToNextTributeCollection);
		stream.WriteInt64(tributeCooldown);
		stream.WriteDynamicObject(objectList);
		stream.WriteDynamicObject(loot);
	}
}}
