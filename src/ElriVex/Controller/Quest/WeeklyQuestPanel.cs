/*
 * Drives the weekly quest tab. It fetches or receives a quest, draws its open map fragments on a
 * grid of templates, picks description and error texts, and offers a button that asks the server
 * for a fragment at an obelisk. When opened from an obelisk, FillInfo(FObeliskDetails, bool)
 * stores the obelisk and may animate a just-opened fragment into its cell. Elsewhere the panel
 * refreshes from the current location when enabled and every five seconds. _obelisk is shared
 * state, read by the button availability check and by the request sender.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Component.Localization;
using ElriVex.Component.Widget;
using ElriVex.Controller.ActiveObjects;
using ElriVex.UI;
using UnityEngine;
using UnityEngine.UI;
using Service;
using Util;

namespace ElriVex.Controller.Quest
{
    public class WeeklyQuestPanel : TabPanel
    {
        private static readonly Color Transparent = new Color(0, 0, 0, 0);

        /// <summary>
        /// One template per grid cell: the template at list index i shows fragment i of the quest.
        /// </summary>
        public List<FragmentTemplate> templates;
        public Text noQuestTitle;
        public Text noQuestDescr;

        public Button getFragmentBtn;
        public GameObject getFragmentBtnContainer;
        public GameObject errorContainer;
        public Text errorText;

        public RawImage fragmentImg;

        public TextTimer cooldown;

        public GameObject mapGridContainer;
        public Text descriptionTop;
        public Text descriptionBot;
        
        private FObeliskDetails _obelisk;

        // Grid textures created here, by template index, so each is destroyed when replaced.
        private readonly Dictionary<int, Texture2D> _fragmentTextures = new Dictionary<int, Texture2D>();

        /// <summary>
        /// Layout size and position of fragmentImg, captured the first time a fragment is animated;
        /// Vector2.zero means they are not captured yet.
        /// </summary>
        private Vector2 _fragmentImgOriginalSize;
        private Vector2 _fragmentImgOriginalPosition;

        /// <summary>
        /// Offsets from the fragment image's original position to each grid cell, keyed by fragment
        /// numbers 0 to 8. Each row has three cells 300 units apart and rows rise by 300, so
        /// fragment 4 lands at the original position plus (0, 300).
        /// </summary>
        private static readonly Dictionary<int, Vector2> TargetPositionDeltas = new Dictionary<int, Vector2>
        {
            { 0, new Vector2(-300, 0) },
            { 1, new Vector2(0, 0) }, 
            { 2, new Vector2(300, 0) },
            { 3, new Vector2(-300, 300) }, 
            { 4, new Vector2(0, 300) }, 
            { 5, new Vector2(300, 300) },
            { 6, new Vector2(-300, 600) }, 
            { 7, new Vector2(0, 600) }, 
            { 8, new Vector2(300, 600) },
        };


        protected void Start()
        {
            // Polls every 5 seconds after a first 5 second delay; UpdateLocation limits the
            // refresh to times when the panel is active.
            InvokeRepeating("UpdateLocation", 5f, 5f);
        }
        
        private void UpdateLocation()
        {
            if (gameObject.activeSelf)
            {
                // Reuses the enable handler, so the periodic refresh also fetches only when the
                // panel sits under a QuestPanel.
                OnEnable();
            }
        }

        public void FillInfo(FObeliskDetails details, bool tooFar)
        {
            // _obelisk must be set before the quest fill, which reads it for button availability
            // and the too-far check. HandleFragment runs last because the quest fill hides the
            // fragment image through HandleFragment(null).
            _obelisk = details;
            FillInfo(details.weeklyQuest, true, tooFar);
            HandleFragment(details);
        }

        protected void OnEnable()
        {
            if (GetComponentInParent<ElriVex.UI.QuestPanel>() != null)
            {
                GetWeeklyQuestInfo();
            }
        }
            
        private void GetWeeklyQuestInfo()
        {
            // Shown as not at an obelisk; tooFar is passed as true but only matters on obelisk
            // paths.
            Services.player.GetWeeklyQuest(FClientRequest.CurrentLocation())
                .OnSuccess(update => { FillInfo(update, false, true); })
                .OnFail(FadeNotification.ShowError);
        }

        public void FillInfo(FWeeklyQuest quest, bool isObelisk, bool tooFar)
        {
            // Each fill starts with the button and the fragment image hidden; FillAction later
            // decides whether the button returns.
            SetFragmentButtonVisible(false, false);

            HandleFragment(null);

            noQuestTitle.gameObject.SetActive(quest == null);
            noQuestDescr.gameObject.SetActive(quest == null);

            mapGridContainer.gameObject.SetActive(quest != null);

            descriptionTop.gameObject.SetActive(quest != null);
            descriptionBot.gameObject.SetActive(quest != null);

            if (quest != null)
            {
                // Cases are checked in order: completed wins over allOpen, and only a quest with
                // locked fragments gets the obelisk or menu hint.
                if (quest.completed)
                {
                    descriptionTop.text = 
                        LocalizationManager.GetLocalizedValue("key.quest.weekly.descr.top.completed");
                    descriptionBot.text = string.Empty;
                }
                else if (quest.allOpen)
                {
                     descriptionTop.text = 
                        LocalizationManager.GetLocalizedValue("key.quest.weekly.descr.top.allOpen");
                     descriptionBot.text = 
                         LocalizationManager.GetLocalizedValue("key.quest.weekly.descr.bot.allOpen");
                }
                else
                {
                     descriptionTop.text = 
                         LocalizationManager.GetLocalizedValue("key.quest.weekly.descr.top.notAllOpen");
                     if (isObelisk)
                     {
                         // At an obelisk, the bottom hint gives way to the fetch button while a
                         // fragment can still be taken here.
                         if (getFragmentButtonAvailable(quest))
                         {
                             descriptionBot.gameObject.SetActive(false);
                             descriptionBot.text = string.Empty;
                         }
                         else
                         {
                             descriptionBot.gameObject.SetActive(true);
                             descriptionBot.text = 
                                 LocalizationManager.GetLocalizedValue("key.quest.weekly.descr.bot.notAllOpen.obelisk");
                         }
                         
                     }
                     else
                     {
                         descriptionBot.gameObject.SetActive(true);

                         descriptionBot.text =   LocalizationManager.GetLocalizedValue("key.quest.weekly.descr.bot.notAllOpen.menu");
                     }
                }
            }
            
            // Each open fragment's image bytes are decoded into a new texture. Locked cells are
            // made fully transparent but keep any texture they had.
            for (int i = 0; i < templates.Count; i++)
            {
                FragmentTemplate template = templates[i];
                if (quest != null && quest.openFragments.ContainsKey(i))
                {
                    // LoadImage resizes the texture to the decoded image, so 300 by 300 is only
                    // the starting size.
                    Texture2D texture = new Texture2D(300, 300);
                    texture.LoadImage(Convert(quest.openFragments[i]));
                    // The cell's previous texture is destroyed before it is replaced, so repeated
                    // refreshes do not pile up textures.
                    if (_fragmentTextures.TryGetValue(i, out var oldTexture))
                    {
                        Destroy(oldTexture);
                    }
                    _fragmentTextures[i] = texture;

                    template.map.texture = texture;
                    template.map.color = Color.white;

                    template.digged.SetActive(quest.digFragments.Contains(i));
                    template.current.SetActive(quest.currentFragment == i);
                }
                else
                {
                    template.digged.SetActive(false);
                    template.current.SetActive(false);
                    template.map.color = Transparent;
                }
            }
            
            var hasQuest = quest != null;
            cooldown.gameObject.SetActive(hasQuest);
            // The timer is visible whenever there is a quest, but it is started only when time
            // remains.
            if (hasQuest && quest.nextWeeklyQuestIn > 0)
            {
                cooldown.Init(quest.nextWeeklyQuestIn, () => { });
            }

            FillAction(quest, isObelisk, tooFar);
        }

        /// <summary>
        /// True when the quest is missing or still has locked fragments and this obelisk has not
        /// yet given a fragment; for example, no quest and a null fragment give true. It reads
        /// _obelisk, so it is called only on obelisk paths.
        /// </summary>
        private bool getFragmentButtonAvailable(FWeeklyQuest quest)
        {
            return (quest == null || !quest.allOpen) && _obelisk.fragment == null;
        }

        private void FillAction(FWeeklyQuest quest, bool isObelisk, bool tooFar)
        {
            noQuestTitle.gameObject.SetActive(quest == null);

            // Errors are chosen in priority order: player level below the configured minimum, then
            // being too far from a known obelisk. The button can show only when there is no error.
            if (UserProfile.avaUpdate.level < UserProfile.config.weeklyQuestAvailableFromLevel)
            {
                ShowError(LocalizationManager.GetLocalizedValue("key.error.quest.weekly.level",  
                    UserProfile.config.weeklyQuestAvailableFromLevel)); 
            }
            else if (isObelisk && _obelisk != null && tooFar)
            {
                ShowError(LocalizationManager.GetLocalizedValue("key.error.quest.tooFar"));
            }
            else
            {
                ShowError(null);

                // At an obelisk with no quest yet, the empty-state text becomes a prompt to take
                // the first fragment.
                if (quest == null && isObelisk)
                {
                    noQuestDescr.text = LocalizationManager.GetLocalizedValue("key.quest.weekly.descr.getFirstFragment");
                    noQuestTitle.gameObject.SetActive(false);
                }

                SetFragmentButtonVisible(isObelisk && getFragmentButtonAvailable(quest), true);
            }
        }

        /// <summary>
        /// Reinterprets signed bytes as unsigned with a raw copy, so -1 becomes 255 and 127 stays
        /// 127; the result feeds Texture2D.LoadImage.
        /// </summary>
        private static byte[] Convert(sbyte[] data)
        {
            byte[] bytes = new byte[data.Length];
            Buffer.BlockCopy(data, 0, bytes, 0, data.Length);
            return bytes;
        }

        public void OpenWeeklyQuestFragment()
        {
            // Guards are checked in order, and each one stops the request: no obelisk, then all
            // fragments open, quest completed, or fragment already taken here.
            if (_obelisk == null)
            {
                return;
            }

            if (_obelisk.weeklyQuest != null && _obelisk.weeklyQuest.allOpen)
            {
                FadeNotification.ShowError(LocalizationManager.GetLocalizedValue("key.error.allFragmentsAreOpen"));
                return;
            }

            if (_obelisk.weeklyQuest != null && _obelisk.weeklyQuest.completed)
            {
                FadeNotification.ShowError(LocalizationManager.GetLocalizedValue("key.error.questAlreadyCompleted"));
                return;
            }

            if (_obelisk.fragment != null && _obelisk.fragment.data != null)
            {
                FadeNotification.ShowError(LocalizationManager.GetLocalizedValue("key.error.alreadyGotFragmentFromThisObelisk"));
                return;
            }
            // While the request runs the button stays visible but cannot be pressed, which blocks
            // repeated sends; both outcomes make it pressable again.
            SetFragmentButtonVisible(true, false);

            Services.player.OpenWeeklyQuestFragment(FClientRequest.CurrentLocation(),
                    new FBuildingRequest(_obelisk.id, _obelisk.coords, null))
                .OnSuccess(result =>
                {
                    SetFragmentButtonVisible(true, true);
                    result.Handle();
                })
                .OnFail(error =>
                {
                    SetFragmentButtonVisible(true, true);
                    FadeNotification.ShowError(error);
                });
        }

        public void ShowError(string text)
        {
            // A null text hides the error area; any other text, even an empty one, shows it.
            if (text != null)
            {
                errorContainer.SetActive(true);
                errorText.text = text;
            }
            else
            {
                errorContainer.SetActive(false);
            }
        }

        private void HandleFragment(FObeliskDetails details)
        {
            // A completed quest hides the button and returns without touching the fragment image.
            if (details != null
                && details.weeklyQuest != null
                && details.weeklyQuest.completed)
            {
                SetFragmentButtonVisible(false, false);
                return;
            }
            
            // The fragment image shows only for a fragment this obelisk just opened, which
            // justOpened marks.
            if (details == null || !details.justOpened)
            {
                fragmentImg.gameObject.SetActive(false);
                return;
            }

            FWeeklyQuestFragment fragment = details.fragment;
            if (fragment != null && fragment.data != null)
            {
                fragmentImg.gameObject.SetActive(true);

                // Decoded at its own size; LoadImage replaces the 920 by 920 starting size.
                Texture2D texture = new Texture2D(920, 920);
                texture.LoadImage(Convert(fragment.data));
                fragmentImg.texture = texture;

                SmartCoroutine.Start(this, AnimateFragment(fragmentImg.rectTransform, fragment.fragmentNumber));
            }
            else
            {
                fragmentImg.gameObject.SetActive(false);
            }
        }

        private IEnumerator AnimateFragment(RectTransform fragment, int number)
        {
            // The first run records the layout size and position. Later runs reuse them, because
            // an earlier run leaves the image shrunk and moved.
            if (_fragmentImgOriginalSize == Vector2.zero)
            {
                _fragmentImgOriginalSize = fragmentImg.rectTransform.sizeDelta;
                _fragmentImgOriginalPosition = fragmentImg.rectTransform.anchoredPosition;
            }

            Vector2 originalSize = _fragmentImgOriginalSize;
            Vector2 originalPosition = _fragmentImgOriginalPosition;
            Vector2 targetSize = new Vector2(300, 300);
            Vector2 targetPosition = _fragmentImgOriginalPosition + TargetPositionDeltas[number];

            fragment.sizeDelta = originalSize;
            fragment.anchoredPosition = originalPosition;

            // The fragment stays at full size for two seconds before it flies to its grid cell.
            yield return new WaitForSeconds(2f);

            // Real time is used, so Time.timeScale does not affect the animation. Over 0.5 s the
            // image shrinks to 300 by 300 and moves by its offset; at 0.25 s alpha is 0.5, so size
            // and position are halfway.
            float startTime = Time.realtimeSinceStartup;
            const float animTime = 0.5f;
            float deltaTime;
            while ((deltaTime = Time.realtimeSinceStartup - startTime) < animTime)
            {
                float alpha = deltaTime/animTime;
                fragment.sizeDelta = Vector2.Lerp(originalSize, targetSize, alpha);
                fragment.anchoredPosition = Vector2.Lerp(originalPosition, targetPosition, alpha);
                yield return new WaitForEndOfFrame();
            }

            // The image is hidden when the loop ends, without snapping to the exact target.
            fragment.gameObject.SetActive(false);
        }

        /// <summary>
        /// The container and the button are toggled together; interactable only matters while they
        /// are visible.
        /// </summary>
        private void SetFragmentButtonVisible(bool visible, bool interactable)
        {
            getFragmentBtnContainer.SetActive(visible);
            getFragmentBtn.gameObject.SetActive(visible);
            getFragmentBtn.interactable = interactable;
        }
    }
}
