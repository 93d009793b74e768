/*
 * Extends the base update's stream. Base fields come first in both directions, then
 * recommendedType as a nullable tagged value, then bonus, then oneOption.
 */
using ElriVex.Serializer;
using ElriVex.Command;


namespace Gen {
public abstract class FAllianceChooseRequestBase : FBaseItemUpdate {
	public AllianceType? recommendedType;
	public int bonus;
	public bool oneOption;

	public override void ReadExternal(FInputStream stream) {
		base.ReadExternal(stream);
		recommendedType = (AllianceType?)stream.ReadDynamicObject();
		bonus = stream.ReadInt32();
		oneOption = stream.ReadBoolean();
	}

	public override void WriteExternal(FOutputStream stream) {
		base.WriteExternal(stream);
		stream.WriteDynamicObject(recommendedType);
		stream.WriteInt32(bonus);
		stream.WriteBoolean(oneOption);
	}
}}
