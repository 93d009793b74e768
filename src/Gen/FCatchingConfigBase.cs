/*
 * Round-trips a catching scene configuration: thirteen floats for scale, heights, distances,
 * camera positions and timing, then a dictionary of catch chances keyed by ItemType.
 */
using System.Collections.Generic;
using ElriVex.Serializer;


namespace Gen {
public abstract class FCatchingConfigBase : FObject {
	public float scale;
	public float height;
	public float distance;
	public float startCamPosHeight;
	public float startCamPosDistance;
	public float endCamPosHeight;
	public float endCamPosDistance;
	public float lookAtHeight;
	public float scaleCollider;
	public float offsetDistance;
	public float offsetHeight;
	public float flyTime;
	public float maxHeight;
	public Dictionary<ItemType, float> catchChances;

	public void ReadExternal(FInputStream stream) {
		// The thirteen floats are positional and all the same width. Reordering any of them in
		// only one method raises no error but assigns values to the wrong fields. For example,
		// swapping height and distance would read a sent height of 1.5 into distance.
		scale = stream.ReadFloat();
		height = stream.ReadFloat();
		distance = stream.ReadFloat();
		startCamPosHeight = stream.ReadFloat();
		startCamPosDistance = stream.ReadFloat();
		endCamPosHeight = stream.ReadFloat();
		endCamPosDistance = stream.ReadFloat();
		lookAtHeight = stream.ReadFloat();
		scaleCollider = stream.ReadFloat();
		offsetDistance = stream.ReadFloat();
		offsetHeight = stream.ReadFloat();
		flyTime = stream.ReadFloat();
		maxHeight = stream.ReadFloat();
		// The dictionary comes last and is read with no explicit count, so its size is carried
		// inside the dynamic object.
		catchChances = (Dictionary<ItemType, float>)stream.ReadDynamicObject();
	}

	public void WriteExternal(FOutputStream stream) {
		stream.WriteFloat(scale);
		stream.WriteFloat(height);
		stream.WriteFloat(distance);
		stream.WriteFloat(startCamPosHeight);
		stream.WriteFloat(startCamPosDistance);
		stream.WriteFloat(endCamPosHeight);
		stream.WriteFloat(endCamPosDistance);
		stream.WriteFloat(lookAtHeight);
		stream.WriteFloat(scaleCollider);
		stream.WriteFloat(offsetDistance);
		stream.WriteFloat(offsetHeight);
		stream.WriteFloat(flyTime);
		stream.WriteFloat(maxHeight);
		stream.WriteDynamicObject(catchChances);
	}
}}
