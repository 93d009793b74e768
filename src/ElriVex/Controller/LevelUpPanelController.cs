/*
 * Level-up panel. Show stores the level and layer index, writes the level into three text meshes,
 * fires the animator's Start trigger, plays a sound and hides the world widget. OnClick closes the
 * panel and opens the layer-up panel when the index is non-negative. Otherwise it re-enables the
 * widget.
 */
using ElriVex.Component.Audio;
using ElriVex.Component;
using ElriVex.Main;
using UnityEngine;

namespace ElriVex.Controller {
	public class LevelUpPanelController : MonoBehaviour
	{
		public TextMesh textMesh1;
		public TextMesh textMesh2;
		public TextMesh textMesh3;
		public Animator lvlAnimator;

		int _newLayerIndex;
		private int _level;

		public void Show(int level, int newLayerIndex) {
			_newLayerIndex = newLayerIndex;
			_level = level;
			gameObject.SetActive(true);
			textMesh1.text = level.ToString();
			textMesh2.text = level.ToString();
			textMesh3.text = level.ToString();
			lvlAnimator.SetTrigger("Start");
			SoundManager.PlaySound(SoundResources.victory_high);
			WorldContext.i.SetWidgetActive(false);
		}

		public void OnClick() {
			gameObject.SetActive(false);
			if (_newLayerIndex >= 0) {
				WorldContext.i.LayerUpPanel.Show(_newLayerIndex, _level);
			}
			else {
				WorldContext.i.SetWidgetActive(true);
			}
			
        }
	}
}
