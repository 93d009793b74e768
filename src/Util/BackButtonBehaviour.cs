using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Util
{
    /// <summary>
    /// Put on a window's close button: the device back key (Escape) clicks the close button of
    /// the topmost open window. That is the one shown last, unless a priority order set with
    /// SetPriorityOrder ranks another open one above it.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class BackButtonBehaviour : MonoBehaviour
    {
        private static readonly List<BackButtonBehaviour> Shown = new List<BackButtonBehaviour>();
        private static readonly HashSet<KeyValuePair<string, string>> Priorities = new HashSet<KeyValuePair<string, string>>();
        private static int _suppressedFrame = -1;

        /// <summary>
        /// While both are open, the window at path higher (e.g. "/Storage") takes the back key
        /// before the one at path lower.
        /// </summary>
        public static void SetPriorityOrder(string lower, string higher)
        {
            Priorities.Add(new KeyValuePair<string, string>(lower, higher));
        }

        /// <summary>
        /// The current back key press has been handled elsewhere.
        /// </summary>
        public static void Suppress()
        {
            _suppressedFrame = Time.frameCount;
        }

        protected void OnEnable()
        {
            Shown.Remove(this);
            Shown.Add(this);
        }

        protected void OnDisable()
        {
            Shown.Remove(this);
        }

        /// <summary>
        /// Runs after every Update, so a Suppress made there for this press is seen.
        /// </summary>
        protected void LateUpdate()
        {
            if (!Input.GetKeyUp(KeyCode.Escape) || _suppressedFrame == Time.frameCount || Topmost() != this) return;
            Suppress();
            GetComponent<Button>().onClick.Invoke();
        }

        private static BackButtonBehaviour Topmost()
        {
            var open = Shown.Where(b => b.GetComponent<Button>().interactable).ToList();
            for (int i = open.Count - 1; i >= 0; i--)
            {
                if (!open.Any(other => other.Outranks(open[i]))) return open[i];
            }
            return open.LastOrDefault();
        }

        private bool Outranks(BackButtonBehaviour other)
        {
            return Priorities.Any(p => IsAt(p.Value) && other.IsAt(p.Key));
        }

        private bool IsAt(string path)
        {
            var full = "";
            for (var t = transform; t != null; t = t.parent) full = "/" + t.name.Replace("(Clone)", "") + full;
            return (full + "/").Contains(path + "/");
        }
    }
}
