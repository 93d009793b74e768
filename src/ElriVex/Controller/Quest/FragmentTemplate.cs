/*
 * Holds references to one fragment's map image and its digged and current markers.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.Controller.Quest
{
	public class FragmentTemplate : MonoBehaviour
	{	
		public RawImage map;
		public GameObject digged;
		public GameObject current;
	}
}
