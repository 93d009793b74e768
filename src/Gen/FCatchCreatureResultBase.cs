/*
 * Serializes a catch attempt result after the base fields: two outcome flags, the ball item type,
 * a float chance and the catching configuration.
 */
using ElriVex.Serializer;
using ElriVex.Command;


namespace Gen {
public abstract class FCatchCreatureResultBase : FBaseItemUpdate {
	public bool caught;
	public bool runAway;
	public ItemType ballType;
	public float catchChance;
	public FCatchingConfig catching;

	public override void ReadExternal(FInputStream stream) {
		base.ReadExternal(stream);
		caught = stream.ReadBoolean();
		runAway = stream.ReadBoolean();
		ballType = (ItemType)stream.ReadEnum(typeof(ItemType));
		// catchChance is stored exactly as read; nothing here clamps it to a range.
		catchChance = stream.ReadFloat();
		catching = (FCatchingConfig)stream.ReadDynamicObject();
	}

	public override void WriteExternal(FOutputStream stream) {
		base.WriteExternal(stream);
		stream.WriteBoolean(caught);
		stream.WriteBoolean(runAway);
		stream.WriteEnum(ballType);
		stream.WriteFloat(catchChance);
		stream.WriteDynamicObject(catching);
	}
}}
