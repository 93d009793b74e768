using Service;
using UnityEngine;

namespace ElriVex.UI {
  /**
     * Indicate that services are making a request, useful for slow connections.
     */
  public class LoadingIndicator : MonoBehaviour, RequestListener {
    /// <summary>
    /// Shown on the first START; hidden again by Update once no request is pending and Duration has
    /// passed since the last finish.
    /// </summary>
    public GameObject child;
    static readonly float Duration = 0.5f;
    float _startAt = 0;
    float _endAt = 0;

    public void Notify(RequestStatus status) {
      // Take notice of 'send' and 'fail' to stop showing loading indicator
      if (status == RequestStatus.START) {
        child.SetActive(true);
        _startAt = Time.realtimeSinceStartup;
      } else if (status == RequestStatus.SUCCESS) {
        _endAt = Time.realtimeSinceStartup;
        // A negative start marks "nothing pending"; Update hides the child only while this holds.
        _startAt = -1;
      } else if (status == RequestStatus.FAIL) {
        _endAt = Time.realtimeSinceStartup;
        _startAt = -1;
      }
    }

    protected void Awake() {
      // Hide when initialized
      Services.Subscribe(this);
      child.SetActive(false);
      // Moved last among siblings so it draws above the other UI.
      transform.SetAsLastSibling();
    }

    public void OnDestroy() {
      Services.Unsubscribe(this);
    }

    public void Update() {
      // Show small indicator for a few tenths of a second to avoid flickering.
      if (_endAt + Duration < Time.realtimeSinceStartup && _startAt < 0) {
        child.SetActive(false);
      }
    }
  }
}
