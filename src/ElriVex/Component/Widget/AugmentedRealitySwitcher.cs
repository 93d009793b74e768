using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace ElriVex.Component.Widget
{
    /// <summary>
    /// The switch between the augmented and the normal catch scene. A tap flips it and then runs
    /// onSwitch (the scene's SwitchCatchScene); the scene sets it through SetValue and UpdateValue,
    /// which do not run onSwitch. SetValue puts the knob in place at once, UpdateValue slides it.
    /// </summary>
    public class AugmentedRealitySwitcher : MonoBehaviour, IPointerClickHandler
    {
        public RectTransform knob;
        public float knobOffset = 40f;
        public UnityEvent onSwitch = new UnityEvent();

        private bool _value;

        public void OnPointerClick(PointerEventData eventData)
        {
            UpdateValue(!_value);
            onSwitch.Invoke();
        }

        public void SetValue(bool value)
        {
            _value = value;
            knob.anchoredPosition = new Vector2(KnobX(), knob.anchoredPosition.y);
        }

        public void UpdateValue(bool value)
        {
            _value = value;
        }

        protected void Update()
        {
            var position = knob.anchoredPosition;
            knob.anchoredPosition = new Vector2(Mathf.Lerp(position.x, KnobX(), 10 * Time.deltaTime), position.y);
        }

        private float KnobX()
        {
            return _value ? knobOffset : -knobOffset;
        }
    }
}
