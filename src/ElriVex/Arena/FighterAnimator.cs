/*
 * Empty abstract MonoBehaviour base; DefenderInputController derives from it.
 */
using UnityEngine;

namespace ElriVex.Arena
{
    public abstract class FighterAnimator : MonoBehaviour
    {
    }
}
