using UnityEngine;

namespace ElriVex.Component
{
    /// <summary>
    /// A podium in the arena and encounter panels: where the creature and its owner's avatar stand.
    /// </summary>
    public class CreaturePodiumComponent : MonoBehaviour
    {
        public Transform creaturePos;
        public Transform avatarPos;
    }
}
