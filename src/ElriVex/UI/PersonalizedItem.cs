/*
 * Represents one personalization row: Awake shows the configured price, and PersonalizationPanel
 * sets the row's state with ResetState, DisableApply and SetCancel, in that order.
 */
using ElriVex.Command;
using Gen;
using Service;
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.UI {
  public class PersonalizedItem : MonoBehaviour {
    public GameObject cancelBtn;
    public Text price;
    public Button applyButton;

    protected void Awake() {
      // The price is read once in Awake, and this class does not refresh the label afterwards.
      price.text = UserProfile.config.personalizationPrice.ToString();
    }

    public void ResetState() {
      cancelBtn.SetActive(false);
      applyButton.interactable = true;
    }

    public void SetCancel() {
      cancelBtn.SetActive(true);
      // Keeps apply interactable even after DisableApply, so the current row can still be tapped
      // to cancel.
      applyButton.interactable = true;
    }

    /// <summary>
    /// Disables applying.
    /// </summary>
    public void DisableApply() {
      applyButton.interactable = false;
    }
  }
}
