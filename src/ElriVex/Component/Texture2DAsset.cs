using UnityEngine;

namespace ElriVex.Component
{
    /// <summary>
    /// A texture path under Resources; converts to the loaded texture, or null when it is missing.
    /// </summary>
    public class Texture2DAsset
    {
        private readonly string _path;

        public Texture2DAsset(string path)
        {
            _path = path;
        }

        public static implicit operator Texture2D(Texture2DAsset asset)
        {
            return Resources.Load<Texture2D>(asset._path);
        }
    }
}
