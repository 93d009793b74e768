/*
 * Shows a loading percentage that combines real map-tile progress with a randomised fake progress
 * curve. The percentage is held back by a fraction until UpdateReceived is called. OnEnable
 * redraws the curve, while Reset restarts its timing. Tile progress is also reported as tracking
 * events, and Escape opens the close-application dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using ElriVex.Component.Audio;
using ElriVex.Component.Localization;
using ElriVex.Main;
using ElriVex.UI;
using Util;
using static Util.ClientTracking;

namespace ElriVex.Screens
{
    public class LoadingScreen : MonoBehaviour
    {
        public Text LoadingPercent;
        public Text VersionText;
        public GameObject ErrorPanel;
        public Text ErrorMessage;
        public RawImage backgroundImg;

        private float _startTime;
        private float _lastPercentTracked;

        void Awake()
        {
            _startTime = Time.realtimeSinceStartup;
            backgroundImg.texture = Prefabs.sprites.loadingBackground;
            Reset();
        }

        void OnDestroy()
        {
            Debug.Log("LoadingScreen time: " + (Time.realtimeSinceStartup - _startTime) + "s");
        }

        public void Reset()
        {
            // Restarts only the fake curve's timing; _startTime, which is logged on destroy, is
            // left unchanged.
            _startLoadingTime = Time.realtimeSinceStartup;
        }

        void OnEnable()
        {
            HideError();
            UpdateLoadedTiles(0, 1);
            LoadingPercent.text = "1%";
            
            _updateReceived = false;
            
            _mapLoadedPercent = 0f;
            // Four rising points: 0, then 0.1 to 0.3, then up to 0.6, then up to 0.94. The curve
            // spans 4.5 to 7.5 seconds, and 15 to 30 percent is withheld until an update arrives.
            _fakeParts = new float[4];
            _fakeParts[0] = 0f;
            _fakeParts[1] = Random.Range(0.1f, 0.3f);
            _fakeParts[2] = Random.Range(_fakeParts[1], 0.6f);
            _fakeParts[3] = Random.Range(_fakeParts[2], 0.94f);
			_fakeTime = Random.Range(4.5f, 7.5f);
            _updatePart = Random.Range(0.15f, 0.3f);
            VersionText.text = VersionPanel.GetVersionText();
		}

		private float[] _fakeParts;
        private float _mapLoadedPercent;
        private float _fakeTime;
        private float _updatePart;
        private float _startLoadingTime;

		private bool _updateReceived;
        public void UpdateReceived()
        {
            _updateReceived = true;
        }

		public void UpdateLoadedTiles(int loaded, int total)
		{
			// A total of 0 counts as complete, and the result is capped at 1. For example, 3 of 12
			// gives 0.25.
			_mapLoadedPercent = total > 0 ? System.Math.Min(1f, 1f * loaded / total) : 1f;
			
				TrackLoadingProgress(Mathf.RoundToInt(_mapLoadedPercent * 100f));
            
			
			
		}


        protected void Update()
        {
            var loadingTime = Mathf.Clamp((Time.realtimeSinceStartup - _startLoadingTime)/_fakeTime, 0f, 1f);

            // With _fakeTime at 6 and 3 seconds elapsed, loadingTime is 0.5, so part is 1,
            // partLoadingTime is 0.5, and the fake value lies midway between points 1 and 2. At
            // loadingTime 1 it reaches point 3.
            var part = loadingTime < 1f / 3f ? 0 : (loadingTime < 2f / 3f ? 1 : 2);
            var partLoadingTime = (loadingTime - part/3f)*3f;

            var fakePercent = Mathf.Lerp(_fakeParts[part], _fakeParts[part + 1], partLoadingTime);
            // Takes the greater of real and fake progress. Before an update, 0.8 with _updatePart
            // 0.2 shows as 64%.
            var totalPercent = Mathf.Max(_mapLoadedPercent, fakePercent)*(_updateReceived ? 1f : 1f - _updatePart);

            LoadingPercent.text = Mathf.RoundToInt(totalPercent*100f).ToString("0") + "%";

            if (Input.GetKeyUp(KeyCode.Escape) && !ModalDialog.IsOpen)
            {
                // Suppresses the back button before opening the close dialog, and only when no
                // modal dialog is open.
                BackButtonBehaviour.Suppress();

                CloseApplicationDialog.Show();
            }
        }

        public void ShowError(string errorKey)
        {
            ErrorPanel.SetActive(true);
            ErrorMessage.text = LocalizationManager.GetLocalizedValue(errorKey);
        }

        public void HideError()
        {
            ErrorPanel.SetActive(false);
        }


        private void TrackLoadingProgress(float mapLoadPercent)
        {
            // Every value below 10 or above 90 fires an event. Values in between fire only when
            // more than 10 above the last tracked value, so after 5, a value of 12 is skipped and
            // 16 fires.
            if (mapLoadPercent < 10f || mapLoadPercent > 90f)
            {
                new LoadingScreenPercent(mapLoadPercent).Fire();
                _lastPercentTracked = mapLoadPercent;
            }
            else if (mapLoadPercent - _lastPercentTracked > 10f)
            {
                new LoadingScreenPercent(mapLoadPercent).Fire();
                _lastPercentTracked = mapLoadPercent;
            }
        }
    }
}
