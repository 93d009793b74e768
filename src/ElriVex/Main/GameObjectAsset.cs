using UnityEngine;

namespace ElriVex.Main
{
    /// <summary>
    /// A prefab path under Resources. The prefab is loaded on first use and kept, so every
    /// conversion gives the same asset object.
    /// </summary>
    public class GameObjectAsset
    {
        public readonly string path;
        private GameObject _asset;

        public GameObjectAsset(string path)
        {
            this.path = path;
        }

        public static implicit operator GameObject(GameObjectAsset asset)
        {
            if (asset._asset == null)
            {
                asset._asset = Resources.Load<GameObject>(asset.path);
                if (asset._asset == null)
                {
                    Debug.LogError("Prefab not found: " + asset.path);
                }
            }
            return asset._asset;
        }
    }
}
