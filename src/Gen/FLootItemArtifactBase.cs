/*
 * Adds an artifact name to a loot item's serialized form. It is written after the base fields, so
 * read and write must keep that same order.
 */
using ElriVex.Serializer;
using ElriVex.Command;


namespace Gen {
public abstract class FLootItemArtifactBase : FBaseLootItem {
	public ArtifactName artifact;

	public override void ReadExternal(FInputStream stream) {
		base.ReadExternal(stream);
		artifact = (ArtifactName)stream.ReadEnum(typeof(ArtifactName));
	}

	public override void WriteExternal(FOutputStream stream) {
		base.WriteExternal(stream);
		stream.WriteEnum(artifact);
	}
}}
