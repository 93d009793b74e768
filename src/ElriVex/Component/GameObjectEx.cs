using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.Component
{
    /// <summary>
    /// Colour helpers and the GameObject/Transform extensions the screens share.
    /// </summary>
    public static class GameObjectEx
    {
        public static readonly Color ActiveText = IntToColor(0x404040);
        public static readonly Color InactiveText = IntToColor(0xA1A1A1);

        /// <summary>
        /// 0xRRGGBB, with the alpha given separately (opaque by default).
        /// </summary>
        public static Color IntToColor(this int rgb, byte alpha = 255)
        {
            return Rgba((byte) (rgb >> 16), (byte) (rgb >> 8), (byte) rgb, alpha);
        }

        /// <summary>
        /// 0xRRGGBBAA.
        /// </summary>
        public static Color UintToColor(this uint rgba)
        {
            return Rgba((byte) (rgba >> 24), (byte) (rgba >> 16), (byte) (rgba >> 8), (byte) rgba);
        }

        private static Color Rgba(byte r, byte g, byte b, byte a)
        {
            return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
        }

        /// <summary>
        /// Keeps the local placement, as UI children are laid out by their parent.
        /// </summary>
        public static void SetParent(this GameObject go, GameObject parent)
        {
            go.transform.SetParent(parent == null ? null : parent.transform, false);
        }

        /// <summary>
        /// Children are detached at once, so new ones added in the same frame are the only ones
        /// found; they are destroyed at the end of the frame.
        /// </summary>
        public static void ClearChildren(this GameObject go)
        {
            foreach (Transform child in go.transform)
            {
                child.SetParent(null, false);
                Object.Destroy(child.gameObject);
            }
        }

        public static GameObject InstantiateChild(this GameObject parent, GameObject prefab)
        {
            return Object.Instantiate(prefab, parent.transform);
        }

        public static bool IsDestoyed(this GameObject go)
        {
            return go == null;
        }

        /// <summary>
        /// Fades a whole UI tree through its canvas renderers; the graphics keep their colours.
        /// </summary>
        public static void SetAlpha(this GameObject go, float alpha)
        {
            foreach (var r in go.GetComponentsInChildren<CanvasRenderer>(true))
            {
                r.SetAlpha(alpha);
            }
        }

        public static void SetLayersRecursively(this GameObject go, string layerName)
        {
            var layer = LayerMask.NameToLayer(layerName);
            foreach (var t in go.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.layer = layer;
            }
        }

        /// <summary>
        /// Resets the scroll list in or around the object to its first row.
        /// </summary>
        public static void ScrollToTop(this GameObject go)
        {
            var scroll = go.GetComponentInChildren<ScrollRect>(true);
            if (scroll == null)
            {
                scroll = go.GetComponentInParent<ScrollRect>();
            }
            if (scroll != null && scroll.content != null)
            {
                scroll.content.anchoredPosition = new Vector2(scroll.content.anchoredPosition.x, 0);
            }
        }

        /// <summary>
        /// Layout groups settle a frame after their children change; run as a coroutine.
        /// </summary>
        public static IEnumerator DelayAutoLayout(this GameObject go)
        {
            yield return null;
            LayoutRebuilder.ForceRebuildLayoutImmediate(go.transform.recTr());
        }

        /// <summary>
        /// Map objects take taps through physics but must not fall or be pushed.
        /// </summary>
        public static void AddMapRigidBody(this GameObject go)
        {
            var body = go.AddComponent<Rigidbody>();
            body.useGravity = false;
        }

        public static void ScaleColliders(this GameObject go, float scale)
        {
            foreach (var c in go.GetComponentsInChildren<SphereCollider>(true))
            {
                c.radius *= scale;
            }
            foreach (var c in go.GetComponentsInChildren<BoxCollider>(true))
            {
                c.size *= scale;
            }
            foreach (var c in go.GetComponentsInChildren<CapsuleCollider>(true))
            {
                c.radius *= scale;
                c.height *= scale;
            }
        }

        public static RectTransform recTr(this Transform transform)
        {
            return (RectTransform) transform;
        }
    }
}
