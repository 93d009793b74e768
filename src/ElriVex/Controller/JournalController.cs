/*
 * Shows the player's journal. Show resets the horizontal scroll and the anchored position, then
 * asks the server for the journal update. On success, UpdateModel builds one record from the
 * template for each entry, and on failure an error notification is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using ElriVex.Main;
using ElriVex.Command;
using ElriVex.UI;
using ElriVex.Component;
using ElriVex.Component.Localization;
using ElriVex.Component.Audio;
using Gen;
using Service;

namespace ElriVex.Controller
{
    public class JournalController : DialogBehaviour
    {
        public ScrollRect scrollRect;
        public GameObject records;
        public JournalRecordController recordTemplate;
        private float _prevScrollValue;


        public override void Show()
        {
            base.Show();
            scrollRect.horizontalNormalizedPosition = 0f;
            gameObject.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f,0.0f);
            Services.player.GetJournalUpdate().OnSuccess(UpdateModel).OnFail(FadeNotification.ShowError);
        }

        void UpdateModel(FJournalUpdate update)
        {
            // Old records are cleared first, so repeated Show calls replace the list instead of
            // adding to it.
            records.ClearChildren();
            update.records.ForEach(r =>
                {
                    var record = Instantiate<JournalRecordController>(recordTemplate);
                    record.GetComponent<JournalRecordController>().Init(r);
                    record.gameObject.SetParent(records);
                });
        }
    }
}
