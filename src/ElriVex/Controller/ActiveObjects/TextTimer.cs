/*
 * Shows a countdown in a Text on the same object and calls a callback once it reaches zero. Each
 * frame the remaining time is recomputed from the Init moment as timeLeft minus elapsed real
 * seconds times speed, so 60 at speed 2 shows 40 after 10 s. SetSpeed therefore rescales all time
 * since Init, not only later time. Shown values stop at 0.
 */
using System;
using ElriVex.UI;
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.Controller.ActiveObjects
{
    [RequireComponent(typeof(Text))]
    public class TextTimer : MonoBehaviour
    {
        [HideInInspector] public string prefix = String.Empty;
        public bool standardFormat;
        private float _timeLeft;
        private float _speed = 1;
        private float _startTime;
        private Action _onExpire;

        public void Init(float timeLeft, Action onExpire)
        {
            _startTime = Time.realtimeSinceStartup;
            _timeLeft = timeLeft;
            _onExpire = onExpire;
        }

        protected void Update()
        {
            float timePassed = Time.realtimeSinceStartup - _startTime;
            var timeLeft = (_timeLeft - timePassed * _speed);
            if (timeLeft <= 0)
            {
                if (_onExpire != null)
                {
                    // Cleared before the call so the callback fires only once while the text stays
                    // at zero, and a callback that calls Init keeps its new callback.
                    var onExpire = _onExpire;
                    _onExpire = null;
                    onExpire();
                }
                timeLeft = 0;
            }

            OnFrameUpdate(timeLeft);
        }
        
        protected virtual void OnFrameUpdate(float value)
        {
            // prefix is hidden in the inspector, so only code sets it; standardFormat chooses
            // between the two formatting helpers.
            GetComponent<Text>().text = prefix + (standardFormat ? value.ToStandardString() : value.ToUserString());
        }

        public void SetSpeed(float speed)
        {
            _speed = speed;
        }
    }
}
