/*
 * Wraps a single FUserInfo, written and read through the dynamic-object calls so the stream
 * carries its type.
 */
using ElriVex.Serializer;
using ElriVex.Command;


namespace Gen {
public abstract class FAuthDataBase : FObject {
	public FUserInfo info;

	public void ReadExternal(FInputStream stream) {
		info = (FUserInfo)stream.ReadDynamicObject();
	}

	public void WriteExternal(FOutputStream stream) {
		stream.WriteDynamicObject(info);
	}
}}
