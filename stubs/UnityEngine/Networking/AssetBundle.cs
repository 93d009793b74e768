// Stand-in for Unity's AssetBundle: the game's bundles are not shipped, so a bundle holds no assets.
namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		public T[] LoadAllAssets<T>() where T : Object
		{
			return new T[0];
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
		}
	}
}
