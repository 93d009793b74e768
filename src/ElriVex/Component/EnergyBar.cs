using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.Component
{
    /// <summary>
    /// A fighter's energy as a row of segments, each filling as its share of the energy is
    /// reached; a full segment pays for one charged attack.
    /// </summary>
    public class EnergyBar : MonoBehaviour
    {
        /// <summary>
        /// Inactive template that each segment is copied from, beside it.
        /// </summary>
        public Image segment;

        private readonly List<Image> _segments = new List<Image>();

        public void Init(int segments)
        {
            _segments.ForEach(s => Destroy(s.gameObject));
            _segments.Clear();
            segment.gameObject.SetActive(false);
            for (var i = 0; i < segments; i++)
            {
                var s = Instantiate(segment, segment.transform.parent);
                s.fillAmount = 0;
                s.gameObject.SetActive(true);
                _segments.Add(s);
            }
        }

        /// <summary>
        /// For example 60 energy in segments of 25 fills two segments and a fifth of the third.
        /// </summary>
        public void UpdateEnergyBar(int energy, int energyInSegment)
        {
            for (var i = 0; i < _segments.Count; i++)
            {
                _segments[i].fillAmount = Mathf.Clamp01((float) (energy - i * energyInSegment) / energyInSegment);
            }
        }
    }
}
