/*
 * Contract for objects that read and write their own state through the serializer's input and
 * output stream types.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace ElriVex.Serializer
{
	public interface FObject {
		void ReadExternal(Serializer.FInputStream stream);
		void WriteExternal(Serializer.FOutputStream stream);
	}
}
