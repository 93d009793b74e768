using UnityEngine;

namespace Util
{
    /// <summary>
    /// The global coroutine runner: an object of the boot scene, kept across scene loads.
    /// </summary>
    public class SmartCoroutineRunner : MonoBehaviour
    {
        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
            SmartCoroutine.runner = this;
        }
    }
}
