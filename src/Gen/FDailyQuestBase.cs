/*
 * Serializes a daily quest: id, quest type, optional element, progress and count, and a 64-bit
 * time until the next quest.
 */
using ElriVex.Serializer;


namespace Gen {
public abstract class FDailyQuestBase : FObject {
	public string id;
	public QuestType type;
	public ElementType? elementType;
	public int progress;
	public int count;
	public long nextDailyQuestIn;

	public void ReadExternal(FInputStream stream) {
		id = stream.ReadUtfString();
		type = (QuestType)stream.ReadEnum(typeof(QuestType));
		// elementType uses the dynamic-object call so it can be absent: a null object becomes a
		// null value.
		elementType = (ElementType?)stream.ReadDynamicObject();
		// progress and count are separate ints and are never compared here. For example, progress
		// 7 with count 5 round-trips unchanged.
		progress = stream.ReadInt32();
		count = stream.ReadInt32();
		nextDailyQuestIn = stream.ReadInt64();
	}

	public void WriteExternal(FOutputStream stream) {
		stream.WriteUtfString(id);
		stream.WriteEnum(type);
		stream.WriteDynamicObject(elementType);
		stream.WriteInt32(progress);
		stream.WriteInt32(count);
		stream.WriteInt64(nextDailyQuestIn);
	}
}}
