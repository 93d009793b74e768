// Stand-in for the device's screen and touch/keyboard: the host's calls that print the screen and tap, type, press and swipe on it.
// Input actions take effect from the next frame (Engine.Frame), one state per frame as in Unity; Type acts at once, Tap runs the two
// frames of its touch.
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class Host
	{
		/// <summary>The folder Resources.Load reads: by default the nearest "Resources" folder above the current or the program's directory.</summary>
		public static string ResourcesPath = FindResources(Directory.GetCurrentDirectory()) ?? FindResources(AppContext.BaseDirectory) ?? "Resources";

		private static string FindResources(string dir)
		{
			for (var d = new DirectoryInfo(dir); d != null; d = d.Parent)
				if (Directory.Exists(Path.Combine(d.FullName, "Resources"))) return Path.Combine(d.FullName, "Resources");
			return null;
		}

		/// <summary>For a scene object the host builds: fills its empty inspector fields as a prefab's are (build it inactive, then activate).</summary>
		public static void FillPlaceholders(GameObject go) { PrefabLoader.FillPlaceholders(go); }

		/// <summary>The screen: active objects indented by depth, with texts "..", [input ".."], toggles [on]/[off],
		/// (disabled) controls and &lt;image names&gt;.</summary>
		public static string Print()
		{
			var sb = new StringBuilder();
			foreach (var go in Engine.Roots()) if (go.activeInHierarchy) Print(go, 0, sb);
			return sb.ToString();
		}

		private static void Print(GameObject go, int depth, StringBuilder sb)
		{
			sb.Append(' ', depth * 2).Append(go.name);
			foreach (var c in go.components)
			{
				var b = c as Behaviour;
				if (c.destroyed || (b != null && !b.enabled)) continue;
				if (c is Text) sb.Append(" \"").Append(((Text)c).text.Replace("\n", "\\n")).Append('"');
				if (c is TextMesh) sb.Append(" \"").Append(((TextMesh)c).text).Append('"');
				var image = c is Image ? (Object)((Image)c).overrideSprite : c is RawImage ? ((RawImage)c).texture : null;
				if (image != null) sb.Append(" <").Append(image.name).Append('>');
				if (c is InputField) sb.Append(" [input \"").Append(((InputField)c).text).Append("\"]");
				if (c is Toggle) sb.Append(((Toggle)c).isOn ? " [on]" : " [off]");
				if (c is Selectable && !((Selectable)c).interactable) sb.Append(" (disabled)");
			}
			sb.Append('\n');
			foreach (Transform child in go.transform) if (child.gameObject.activeSelf) Print(child.gameObject, depth + 1, sb);
		}

		/// <summary>An active object by path of names from a root ("Root/Child"), by name, or by the end of its path ("Child/Grandchild");
		/// "Row[n]/Child" picks the n-th (from 0, in screen order) of the active objects whose path ends with "Row", then its child.</summary>
		public static GameObject Find(string path)
		{
			var nth = System.Text.RegularExpressions.Regex.Match(path, @"^(.+?)\[(\d+)\](/.+)?$");
			if (nth.Success)
			{
				var row = Engine.SceneObjects().Where(o => o.activeInHierarchy && ("/" + PathOf(o)).EndsWith("/" + nth.Groups[1].Value.Trim('/'))).ElementAtOrDefault(int.Parse(nth.Groups[2].Value));
				var part = row == null ? null : nth.Groups[3].Success ? row.transform.Find(nth.Groups[3].Value.Substring(1)) : row.transform;
				return part != null && part.gameObject.activeInHierarchy ? part.gameObject : null;
			}
			var go = GameObject.Find(path);
			if (go != null) return go;
			return Engine.SceneObjects().FirstOrDefault(o => o.activeInHierarchy && ("/" + PathOf(o)).EndsWith("/" + path.Trim('/')));
		}

		private static string PathOf(GameObject go) { return go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name; }

		/// <summary>A touch on the object, as a finger's: the pointer (touch 0, mouse button 0) down for a frame, then the click, then the
		/// pointer up in the next frame. The click goes to the object, or to what the path finds if a frame's rebuild replaced it: its (or its
		/// nearest parent's) IPointerClickHandlers, so a Button's onClick if interactable, a Toggle's flip. False when nothing took it
		/// (not found, no handler, not interactable, or the event system disabled).</summary>
		public static bool Tap(string path)
		{
			var go = Find(path);
			EventSystem.pointerOverUI = true;
			if (go == null) return false;
			Input.Pointer(Input.mousePosition, TouchPhase.Began, 0);
			Engine.Frame();
			Input.Pointer(Input.mousePosition, TouchPhase.Ended, 0);
			try { return Click(go != null && go.activeInHierarchy ? go : Find(path)); }
			finally { Engine.Frame(); }
		}

		private static bool Click(GameObject go)
		{
			if (go == null || EventSystem.blocked) return false;
			for (var t = go.transform; t != null; t = t.parent)
			{
				var handlers = t.GetComponents<IPointerClickHandler>().Where(h => !(h is Behaviour) || ((Behaviour)h).isActiveAndEnabled).ToArray();
				if (handlers.Length == 0) continue;
				var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, pointerPress = t.gameObject };
				var s = t.GetComponent<Selectable>();
				var taken = s == null || s.IsInteractable();
				foreach (var h in handlers)
					try { h.OnPointerClick(data); }
					catch (Exception e) { Debug.LogException(e); }
				return taken;
			}
			return false;
		}

		/// <summary>Types into the InputField on (or under) the object: its text, onValueChanged, then onEndEdit.
		/// Exceptions in the handlers are logged, as Unity's event system does.</summary>
		public static bool Type(string path, string text)
		{
			var go = Find(path);
			var field = go == null ? null : go.GetComponentInChildren<InputField>();
			if (field == null || !field.IsActive() || !field.interactable || EventSystem.blocked) return false;
			try { field.text = text; field.onEndEdit.Invoke(field.text); }
			catch (Exception e) { Debug.LogException(e); }
			return true;
		}

		/// <summary>Down in the next frame, up in the one after.</summary>
		public static void KeyPress(KeyCode key) { Input.Key(key, true, 0); Input.Key(key, false, 1); }
		public static void KeyDown(KeyCode key) { Input.Key(key, true, 0); }
		public static void KeyUp(KeyCode key) { Input.Key(key, false, 0); }

		/// <summary>Touch 0, also reported as mouse button 0 (no UI object is under it).</summary>
		public static void PointerDown(Vector2 position) { Input.Pointer(position, TouchPhase.Began, 0); EventSystem.pointerOverUI = false; }
		public static void PointerMove(Vector2 position) { Input.Pointer(position, TouchPhase.Moved, 0); }
		public static void PointerUp(Vector2 position) { Input.Pointer(position, TouchPhase.Ended, 0); }

		/// <summary>Down at from in the next frame, moving evenly, up at to after the given number of frames.</summary>
		public static void Swipe(Vector2 from, Vector2 to, int frames)
		{
			EventSystem.pointerOverUI = false;
			frames = Math.Max(1, frames);
			Input.Pointer(from, TouchPhase.Began, 0);
			for (int i = 1; i < frames; i++) Input.Pointer(Vector2.Lerp(from, to, (float)i / frames), TouchPhase.Moved, i);
			Input.Pointer(to, TouchPhase.Ended, frames);
		}

		public static void SetLocation(double latitude, double longitude, float accuracy)
		{
			Input.SetLocation((float)latitude, (float)longitude, accuracy, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0);
		}

		public static void SetGyro(Quaternion attitude, Vector3 gravity) { Input.gyro.attitude = attitude; Input.gyro.gravity = gravity; }
	}
}
