/*
 * Round-trips a nested FAvaUpdate, two lists of artifact names and two flags, in one order shared
 * by both methods. It derives from FObject directly and makes no base call, so its fields start
 * the record.
 */
using System.Collections.Generic;
using ElriVex.Serializer;
using ElriVex.Command;


namespace Gen {
public abstract class FArtifactsUpdateBase : FObject {
	public FAvaUpdate avaUpdate;
	public List<ArtifactName> artifacts;
	public List<ArtifactName> putOn;
	public bool hasBonusSetFirst;
	public bool hasBonusSetSecond;

	/// <summary>
	/// Each cast throws InvalidCastException if the decoded object is not of the expected type, so
	/// the writer must emit matching types.
	/// </summary>
	public void ReadExternal(FInputStream stream) {
		avaUpdate = (FAvaUpdate)stream.ReadDynamicObject();
		artifacts = (List<ArtifactName>)stream.ReadDynamicObject();
		putOn = (List<ArtifactName>)stream.ReadDynamicObject();
		hasBonusSetFirst = stream.ReadBoolean();
		hasBonusSetSecond = stream.ReadBoolean();
	}

	public void WriteExternal(FOutputStream stream) {
		stream.WriteDynamicObject(avaUpdate);
		stream.WriteDynamicObject(artifacts);
		stream.WriteDynamicObject(putOn);
		stream.WriteBoolean(hasBonusSetFirst);
		stream.WriteBoolean(hasBonusSetSecond);
	}
}}
