/*
 * TextTimer that also drives a fill image: Init starts the countdown and stores the full length,
 * and each frame sets the fill to the elapsed share, so 15 left of 60 gives 0.75.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.Controller.ActiveObjects
{
    public class TextProgressTimer : TextTimer
    {
        public Image filler;
        private float _totalTime;
        
        public void Init(float timeLeft, float totalTime, Action onExpire)
        {
            Init(timeLeft, onExpire);
            _totalTime = totalTime;
        }

        protected override void OnFrameUpdate(float value)
        {
            base.OnFrameUpdate(value);
            filler.fillAmount = 1 - value / _totalTime;
        }
    }
}
