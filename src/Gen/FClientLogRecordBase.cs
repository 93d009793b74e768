/*
 * Serializes a client log entry: a float time, then log name and message as UTF strings, in the
 * order clientTime, logName, message.
 */
using ElriVex.Serializer;


namespace Gen {
public abstract class FClientLogRecordBase : FObject {
	public float clientTime;
	public string logName;
	public string message;

	public void ReadExternal(FInputStream stream) {
		clientTime = stream.ReadFloat();
		logName = stream.ReadUtfString();
		message = stream.ReadUtfString();
	}

	public void WriteExternal(FOutputStream stream) {
		stream.WriteFloat(clientTime);
		stream.WriteUtfString(logName);
		stream.WriteUtfString(message);
	}
}}
