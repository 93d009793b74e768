/*
 * Serializes an encounter creature's summary after the base fields: id, type, cp and element.
 */
using ElriVex.Serializer;
using ElriVex.Command;


namespace Gen {
public abstract class FEncounterDetailsBase : FBaseItemUpdate {
	public string id;
	public CreatureType creatureName;
	public int creatureCp;
	public ElementType creatureElementType;

	public override void ReadExternal(FInputStream stream) {
		base.ReadExternal(stream);
		id = stream.ReadUtfString();
		// Two ReadEnum calls use different enum types. Each must line up with the matching
		// WriteEnum position, or a value is decoded as the wrong enum.
		creatureName = (CreatureType)stream.ReadEnum(typeof(CreatureType));
		creatureCp = stream.ReadInt32();
		creatureElementType = (ElementType)stream.ReadEnum(typeof(ElementType));
	}

	public override void WriteExternal(FOutputStream stream) {
		base.WriteExternal(stream);
		stream.WriteUtfString(id);
		stream.WriteEnum(creatureName);
		stream.WriteInt32(creatureCp);
		stream.WriteEnum(creatureElementType);
	}
}}
