/*
 * A MonoBehaviour that creates the Google bridge in Awake, named after its own game object, and
 * forwards each native callback message to that bridge.
 */
using UnityEngine;

namespace ElriVex.Auth
{
    public class GoogleAuthController : MonoBehaviour
    {
        private GoogleAuthBridge _bridge;

        private void Awake()
        {
            _bridge = new GoogleAuthBridge(gameObject.name);
        }

        public GoogleAuthBridge GetBridge()
        {
            return _bridge;
        }

        public void GoogleAuthCallback(string data)
        {
            _bridge.GoogleAuthCallback(data);
        }
    }
}
