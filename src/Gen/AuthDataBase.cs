/*
 * Serializes the authentication type, profile id and token to a stream and reads them back.
 * ReadExternal must read fields in the same order that WriteExternal writes them.
 */
using ElriVex.Serializer;


namespace Gen {
public abstract class AuthDataBase : FObject {
	public AuthType authType;
	public string profileId;
	public string tokenId;

	public void ReadExternal(FInputStream stream) {
		authType = (AuthType)stream.ReadEnum(typeof(AuthType));
		profileId = stream.ReadUtfString();
		// The token is stored as a dynamic object. A value that is not a string makes this cast
		// throw.
		tokenId = (string)stream.ReadDynamicObject();
	}

	public void WriteExternal(FOutputStream stream) {
		stream.WriteEnum(authType);
		stream.WriteUtfString(profileId);
		stream.WriteDynamicObject(tokenId);
	}
}}
