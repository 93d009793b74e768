/*
 * One loot row: SetData fills its text, icon and background from LootItemViewData, and enabling it
 * plays the show animation. The Hide coroutine, started by LootController, plays the hide
 * animation and then destroys the row.
 */
using ElriVex.Command;
using ElriVex.Component;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LootItemViewData = ElriVex.Controller.LootController.LootItemViewData;

namespace ElriVex.Controller
{
    public class LootItemSlot : MonoBehaviour
    {
        public RawImage icon;
        public RectTransform iconTransform;
        public Image background;
        public Image streakBackground;
        public Text qtyDiff;
        public Animator animator;
        public GameObject effect;
        
        public void SetData(LootItemViewData viewData)
        {           
            qtyDiff.text = viewData.qtyStr;
            viewData.item.SetSprite(icon);                        
            // Icon size is forced to 100 by 100 whatever the sprite.
            iconTransform.sizeDelta = new Vector2(100, 100);
            icon.enabled = true;

            // Exactly one of the two backgrounds is active, chosen by isStreak.
            background.gameObject.SetActive(!viewData.isStreak);
            streakBackground.gameObject.SetActive(viewData.isStreak);
        }

        void OnEnable()
        {
            animator.Play("UI_showLoot");
        }

        void OnDisable()
        {
            effect.SetActive(false);
        }

        /// <summary>
        /// Waits one frame at a time until layer 0's normalized time reaches 1, calling
        /// updateTransparent each frame. It stops early if the animator is gone, then destroys the
        /// row unless it is already destroyed.
        /// </summary>
        public IEnumerator Hide(Action updateTransparent)
        {
            animator.Play("UI_hideLoot");
            AnimatorStateInfo stateInfo;
            do
            {
                yield return null;
                updateTransparent();
                if (animator == null)
                {
                    break;
                }
                stateInfo = animator.GetCurrentAnimatorStateInfo(0);
            }
            while (stateInfo.normalizedTime < 1f);

            if (!gameObject.IsDestoyed())
            {
                Destroy(gameObject);    
            }            
        }
    }
}
