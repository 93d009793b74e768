/*
 * Shows a one-button notice with a title and body text. The static helpers reach the panel through
 * GameContext.i.GetPanel with the newsDialog prefab. Show replaces the confirm button's listeners
 * so that a click hides the panel and then runs the caller's action.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ElriVex.UI
{

    public class NewsDialog : MonoBehaviour
    {
        public Text titleText;
        public Text bodyText;
        public Button buttonNotified;

        private static NewsDialog Instance()
        {
            return GameContext.i.GetPanel<NewsDialog>(Main.Prefabs.ui.newsDialog);
        }

        public static NewsDialog Show(string title, string text, UnityAction onConfirm)
        {
            return Instance().ShowImpl(title, text, onConfirm);
        }

        public static bool IsOpen
        {
            get
            {
                return Instance().gameObject.activeSelf;
            }
        }

        public static void CloseModal()
        {
            Instance().Close();
        }


        public void Close()
        {
            gameObject.SetActive(false);
        }


        private NewsDialog ShowImpl(string title, string text, UnityAction onConfirm)
        {
            titleText.text = title;
            bodyText.text = text;

            buttonNotified.interactable = true;
            // Clearing the listeners first means only the current onConfirm runs. Close runs
            // before it, so the callback can open another dialog without it being hidden again.
            buttonNotified.onClick.RemoveAllListeners();
            buttonNotified.onClick.AddListener(Close);
            buttonNotified.onClick.AddListener(onConfirm);

            gameObject.SetActive(true);
            // Making the panel the last sibling draws it in front of earlier panels under the same
            // parent.
            transform.SetAsLastSibling();
            // fixes button layout: no stretching
            VerticalLayoutGroup layoutGroup = gameObject.GetComponentInChildren<VerticalLayoutGroup>();
            layoutGroup.enabled = false;
            LayoutRebuilder.ForceRebuildLayoutImmediate(layoutGroup.transform as RectTransform);
            layoutGroup.enabled = true;

            return this;
        }


        /// <summary>
        /// Leaves the previous title, body and listeners as they were and only blocks the button.
        /// </summary>
        public void ShowDisabled()
        {
            gameObject.SetActive(true);
            buttonNotified.interactable = false;
        }

    }
}
