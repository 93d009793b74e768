/*
 * Holds the visuals of one buff badge: its background, an icon set once, timer text, and an
 * overlay shown while the buff waits for activation.
 */
using ElriVex.UI;

namespace ElriVex.Controller {
  using UnityEngine;
  using UnityEngine.UI;

  public class BuffTemplate : MonoBehaviour {
    public Image background;
    public RawImage icon;
    public Text timer;
    public GameObject freezeOverlay;

    public void SetData(Texture2D iconTexture) {
      var rimg = icon.gameObject.GetComponent<RawImage>();
      rimg.texture = iconTexture;
      rimg.enabled = true;
    }

    public void UpdateProgress(string timerText, float progress, bool frozen) {
      timer.text = timerText;
      freezeOverlay.SetActive(frozen);
    }
  }
}
