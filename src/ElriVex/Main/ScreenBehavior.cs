using UnityEngine;

namespace ElriVex.Main
{
/// <summary>
/// Base for screens handled by the screen manager. Visibility is the GameObject's own active flag
/// (activeSelf), not its state in the hierarchy.
/// </summary>
public abstract class ScreenBehavior : MonoBehaviour {

    /// <summary>
    /// Can ScreenManager destroy and release reference to the screen on open another screen?
    /// </summary>
    /// <returns></returns>
    public abstract bool IsDestroyable();

    public virtual void SetActiveState(bool state) {
        gameObject.SetActive(state);
    }

    public virtual bool IsActiveScreen() {
        return gameObject.activeSelf;
    }

}
}
