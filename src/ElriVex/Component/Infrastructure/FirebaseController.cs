using UnityEngine;

namespace ElriVex.Component.Infrastructure
{
    /// <summary>
    /// GameContext adds it beside the AuthController; nothing calls it.
    /// </summary>
    public class FirebaseController : MonoBehaviour
    {
    }
}
