/*
 * Shows the player's daily quest and the controls to take or replace it. Inside a QuestPanel it
 * fetches the quest itself and shows it without the action buttons. ObeliskPanelController instead
 * passes obelisk details through the public FillInfo, which allows the take and change buttons.
 * FillInfo fills the quest text, then FillAction sets the cooldown timers and button state, and
 * ShowError can replace the buttons with a message.
 */
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Component.Localization;
using ElriVex.Component.Widget;
using ElriVex.Main;
using ElriVex.UI;
using Gen;
using UnityEngine;

namespace ElriVex.Controller.Quest
{
    public class DailyQuestPanel : TabPanel
    {
        public GameObject noQuest;
        public GameObject yesQuest;
        public UnityEngine.UI.Text title;
        public UnityEngine.UI.Text description;
        public UnityEngine.UI.Text stateLabel;
        public InteractiveButton changeQuestBtn;
        public InteractiveButton getQuestBtn;
        public ActiveObjects.TextTimer dailyCooldown;
        public ActiveObjects.TextTimer nextDailyCooldown;
        public GameObject getQuestContainer;
        public GameObject changeQuestContainer;
        public GameObject errorContainer;
        public UnityEngine.UI.Text errorText;

        /// <summary>
        /// Quest last shown; GetDailyQuest reads it to decide whether to ask for confirmation.
        /// </summary>
        private FDailyQuest _quest;

        /// <summary>
        /// Obelisk whose id and coords ChangeQuest sends. It is set only by the obelisk FillInfo,
        /// so it stays null in the QuestPanel path, where the buttons are hidden.
        /// </summary>
        private FObeliskDetails _obelisk;

        protected void OnEnable()
        {
            // Both views stay hidden until the server reply arrives, and this fetch runs only when
            // the panel sits inside a QuestPanel.
            if (GetComponentInParent<QuestPanel>() != null)
            {
                noQuest.SetActive(false);
                yesQuest.SetActive(false); 
                Service.Services.player.GetDailyQuest().OnSuccess(result =>
                {
                    FillInfo(result, false, true);
                }).OnFail(FadeNotification.ShowError);
            }
        }
        
        public void FillInfo(FObeliskDetails details, bool tooFar)
        {
            _obelisk = details;
            FillInfo(details.dailyQuest, true, tooFar);
        }
        
        private void FillInfo(FDailyQuest quest, bool isObelisk, bool tooFar)
        {
            _quest = quest;
            // Exactly one of the two views is active, chosen by whether the quest is empty.
            noQuest.SetActive(quest.IsEmpty());
            yesQuest.SetActive(!quest.IsEmpty());
            if (!quest.IsEmpty())
            {
                title.text = LocalizedTitles.QuestTitle(quest.type.ToString());
                description.text = GetQuestDesc(quest);
                stateLabel.text = LocalizationManager.GetLocalizedValue(
                    "key.quest.progress", quest.progress, quest.count);
            }
            FillAction(quest, isObelisk, tooFar);
        }

        private void FillAction(FDailyQuest quest, bool isObelisk, bool tooFar)
        {
            // A positive cooldown disables both buttons and starts two timers of the same length,
            // each of which re-enables one button when it runs out.
            if (quest.nextDailyQuestIn > 0)
            {
                changeQuestBtn.interactable = false;
                getQuestBtn.interactable = false;
                
                dailyCooldown.gameObject.SetActive(true);
                nextDailyCooldown.gameObject.SetActive(true);
                dailyCooldown.Init(quest.nextDailyQuestIn, () =>
                {
                    changeQuestBtn.interactable = true;
                });
                nextDailyCooldown.Init(quest.nextDailyQuestIn, () =>
                {
                    getQuestBtn.interactable = true;
                });
            }
            else
            {
                dailyCooldown.gameObject.SetActive(false);
                nextDailyCooldown.gameObject.SetActive(false);
                
                changeQuestBtn.interactable = true;                
                getQuestBtn.interactable = true;
            }
            
            // Error priority: the level gate comes first, then distance from the obelisk; the
            // too-far message applies only in the obelisk path.
            if (UserProfile.avaUpdate.level < UserProfile.config.dailyQuestAvailableFromLevel)
            {
                ShowError(LocalizationManager.GetLocalizedValue("key.error.quest.daily.level", 
                    UserProfile.config.dailyQuestAvailableFromLevel));
            }
            else if (isObelisk && _obelisk != null && tooFar)
            {
                ShowError(LocalizationManager.GetLocalizedValue("key.error.quest.tooFar"));
            }
            else
            {
                // With no error, the buttons appear only for an obelisk, the take container
                // appears only when no quest is held, and the change container appears only for an
                // obelisk with a quest.
                ShowError(null);
                getQuestBtn.gameObject.SetActive(isObelisk);
                changeQuestBtn.gameObject.SetActive(isObelisk);
                getQuestContainer.SetActive(quest.IsEmpty());
                if (isObelisk)
                {
                    changeQuestContainer.SetActive(!quest.IsEmpty());
                }
                else
                {
                    changeQuestContainer.SetActive(false);
                }
            }
        }

        private static string GetQuestDesc(FDailyQuest quest)
        {
            string key;
            // Element capture quests get a per-element key: an elementType X yields
            // CAPTURE_WILD_MONSTER_X. Otherwise the key is the quest type's name.
            if (quest.type == QuestType.CAPTURE_WILD_MONSTER_ELEMENT && quest.elementType.HasValue)
            {
                key = "CAPTURE_WILD_MONSTER_" + quest.elementType;
            }
            else
            {
                key = quest.type.ToString();
            }
            return LocalizedTitles.QuestDesc(key, quest.count);
        }

        /// <summary>
        /// A disabled button means a cooldown is running. Replacing a held quest first asks for
        /// confirmation, because its progress would be lost; with no quest, the change is sent at
        /// once.
        /// </summary>
        public void GetDailyQuest()
        {
            if (!getQuestBtn.interactable)
            {
                FadeNotification.ShowError(LocalizationManager.GetLocalizedValue("key.ServiceException.Cause.QUEST_COOLDOWN"));
                return;
            }
            if (!_quest.IsEmpty())
            {
                ModalDialog.Show(LocalizationManager.GetLocalizedValue("key.modal.youWillLooseQuestProgress"),
                    ChangeQuest
                );
            }
            else
            {
                ChangeQuest();
            }
        }

        private void ChangeQuest()
        {
            // Sends the current location along with the obelisk's id and coords.
            Service.Services.player.ChangeDailyQuest(FClientRequest.CurrentLocation(), new FBuildingRequest(_obelisk.id, _obelisk.coords, null)).OnSuccess(result =>
            {
                result.Handle();
            }).OnFail(FadeNotification.ShowError);
        }
        
        
        /// <summary>
        /// A message hides both buttons and the change container and shows the error box. Null only
        /// hides the error box, leaving FillAction to restore the buttons.
        /// </summary>
        public void ShowError(string text)
        {
            if (text != null)
            {
                getQuestBtn.gameObject.SetActive(false);
                changeQuestBtn.gameObject.SetActive(false);
                changeQuestContainer.SetActive(false);
                errorContainer.SetActive(true);
                errorText.text = text;
            }
            else
            {
                errorContainer.SetActive(false);
            }
        }
    }
}
