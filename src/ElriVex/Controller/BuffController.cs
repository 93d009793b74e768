/*
 * Keeps one badge per active buff in a container and rebuilds the badge states every second from
 * the latest avatar update. Each tick walks every BuffType, works out its time left using the time
 * elapsed since that update arrived, and creates, updates or destroys the badge. When a badge
 * appears or disappears, the world's right-side widget container is refreshed. Tooltip texts and
 * icons come from localization keys and from item, recipe or buff sprites.
 */
using System;
using System.Collections.Generic;
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Component.Localization;
using ElriVex.Component.Widget;
using ElriVex.Main;
using ElriVex.UI;
using Gen;
using Util;

namespace ElriVex.Controller {

  using UnityEngine;
  using UnityEngine.UI;

  public class BuffController : MonoBehaviour {
    public GameObject buffTemplate;
    public Transform container;

    /// <summary>
    /// Holds a badge for a buff type exactly while that badge exists in the container; badges are
    /// added and removed only in UpdateBuffProgressbars.
    /// </summary>
    readonly IDictionary<BuffType, GameObject> buffPanels = new Dictionary<BuffType, GameObject>();

    static readonly Color SystemColor = GameObjectEx.IntToColor(0xFD4D4D);

    #region unity life cycle
    protected void Start () { 
      // Starts after one second and then runs every second.
      InvokeRepeating("UpdateLabels", 1, 1);
    }
    #endregion

    GameObject createBuffPanel(Texture2D iconTexture, string tooltipText, BuffType buffType) {
      var panel = Instantiate(buffTemplate, container);
      panel.SetActive(true);
      
      var template = panel.GetComponent<BuffTemplate>();
      template.SetData(iconTexture);

      if (buffType == BuffType.SYSTEM_MAINTENANCE) {
        template.background.color = SystemColor;
      }
      
      panel.SetParent(container.gameObject);
      // The tooltip text is chosen at click time, so a badge that is frozen when clicked shows the
      // frozen message instead of the buff description.
      panel.GetComponentInChildren<Button>().onClick.AddListener(() => {
        panel.GetComponentInChildren<Tooltip>(true).Show(template.freezeOverlay.activeSelf ? LocalizationManager.GetLocalizedValue("key.buff.tooltip.frozen") : tooltipText);
      });

      return panel;
    }

    /// <summary>
    /// Buff types backed by an item or recipe reuse that sprite; all others are looked up by the
    /// buff's enum name.
    /// </summary>
    Texture2D GetIconTexture(BuffType value) {
      if (value == BuffType.INCENCE)
        return Prefabs.sprites.GetItemByName(ItemType.INCENSE.ToString());
      if (value == BuffType.EXPERIENCE_BOOSTER)
        return Prefabs.sprites.GetItemByName(ItemType.EXPERIENCE_BOOSTER.ToString());
      if (value == BuffType.SUPER_VISION)
        return Prefabs.sprites.GetItemByName(ItemType.SUPER_VISION.ToString());
      if (value == BuffType.DOUBLE_DROP_FROM_STOPS)
        return Prefabs.sprites.GetRecipeByName(RecipeType.RECIPE_DOUBLE_DROP_FROM_STOPS_1.ToString());
      if (value == BuffType.PERSONAL_STOP_FIELD)
        return Prefabs.sprites.GetRecipeByName(RecipeType.RECIPE_PERSONAL_STOP_FIELD_1.ToString());
      if (value == BuffType.ACTIVATION_RADIUS_IMPROVE)
        return Prefabs.sprites.GetRecipeByName(RecipeType.RECIPE_ACTIVATION_RADIUS_IMPROVE_1.ToString());
      return Prefabs.sprites.GetBuff(value.ToString());
    }

    string GetBuffTextKey(BuffType buffType) {
      if (buffType == BuffType.INCENCE)
        return "key.item.INCENSE.description";
      if (buffType == BuffType.EXPERIENCE_BOOSTER)
        return "key.item.EXPERIENCE_BOOSTER.description";
      if (buffType == BuffType.DOUBLE_DROP_FROM_STOPS)
        return "key.recipe.descr.RECIPE_DOUBLE_DROP_FROM_STOPS_1";
      if (buffType == BuffType.PERSONAL_STOP_FIELD)
        return "key.recipe.descr.RECIPE_PERSONAL_STOP_FIELD_1";
      if (buffType == BuffType.ACTIVATION_RADIUS_IMPROVE)
        return "key.recipe.descr.RECIPE_ACTIVATION_RADIUS_IMPROVE_1";
      if (buffType == BuffType.SUPER_VISION)
        return "key.item.SUPER_VISION.description";

      // Buff types without an item or recipe counterpart use a key built from the enum name.
      return "key.buff.tooltip." + buffType;
    }

    void UpdateLabels() {
      var avaUpdate = UserProfile.avaUpdate;
      var config = UserProfile.config;

      // Does nothing before the first avatar update arrives or while this object is inactive.
      if (avaUpdate == null || !gameObject.activeSelf) return;

      var incenseName = avaUpdate.incenseGenMonstersGroupName != null ? LocalizationManager.GetLocalizedValue(avaUpdate.incenseGenMonstersGroupName) : string.Empty;

      var hasChanges = false;
      foreach (BuffType buff in Enum.GetValues(typeof(BuffType))) {
        string text;

        if (buff == BuffType.INCENCE) {
          text = LocalizationManager.GetLocalizedValue(GetBuffTextKey(buff), incenseName);
        } else if (buff == BuffType.ACTIVATION_RADIUS_IMPROVE) {
          text = LocalizationManager.GetLocalizedValue("key.recipe.descr.RECIPE_ACTIVATION_RADIUS_IMPROVE_1", config.activationRadiusFactor, config.activationRadiusDuration);
        } else {
          text = LocalizationManager.GetLocalizedValue(GetBuffTextKey(buff));
        }
        
        if (buff == BuffType.SUPER_VISION) {
          // Super vision passes -1 as time to activation, so it is never shown as frozen.
          hasChanges = UpdateBuffProgressbars(BuffType.SUPER_VISION, avaUpdate.superVisionLeftTime, avaUpdate.superVisionDuration, text, -1) || hasChanges;
        } else if (buff == BuffType.INCENCE) {
          // Incense counts as waiting for activation while time left exceeds its duration: 90000
          // left with a 60000 duration gives 30000 ms until activation.
          hasChanges = UpdateBuffProgressbars(BuffType.INCENCE, avaUpdate.incenseLeftTime, avaUpdate.incenseDuration, text, avaUpdate.incenseLeftTime - avaUpdate.incenseDuration) || hasChanges;
        } else {
          FBuff activeBuff;
          if ((activeBuff = FindBuff(buff)) != null) {
            // A buff type missing from the list passes 0 time left and a duration of 1, which
            // removes any existing badge.
            hasChanges = UpdateBuffProgressbars(buff, activeBuff.timeLeft, activeBuff.duration, text, activeBuff.timeToActivation) || hasChanges;
          } else {
            hasChanges = UpdateBuffProgressbars(buff, 0, 1, text, 0) || hasChanges;
          }
        }
      }
      if (hasChanges) {
        WorldContext.i.UpdateRightWidgetContainer();
      }
    }

    /// <summary>
    /// Scans from the end of the list, so when a type appears more than once the last entry wins; a
    /// null list returns null.
    /// </summary>
    FBuff FindBuff(BuffType type) {
      if(UserProfile.avaUpdate.buffs != null)
        for (var i = UserProfile.avaUpdate.buffs.Count - 1; i >= 0; i--) {
          var buff = UserProfile.avaUpdate.buffs[i];
          if (buff.buffType == type) {
            return buff;
          }
        }
      
      return null;
    }

    bool UpdateBuffProgressbars(BuffType value, long remainingTimeMs, long durationMs, string tooltipText, long timeToActivation) {
      // Elapsed time is converted to ms before truncation. For example, 2.7 s elapsed subtracts
      // 2700.
      var activationLeftTime = timeToActivation - (long) ((Time.realtimeSinceStartup - UserProfile.avaUpdateTime) * Dhms.s);
      // While activation is pending the badge shows the full duration without counting down. After
      // that, elapsed time is subtracted, so 10000 ms left with 2.5 s elapsed shows 7500.
      var buffLeftTime = activationLeftTime > 0 ? durationMs : remainingTimeMs - (long) ((Time.realtimeSinceStartup - UserProfile.avaUpdateTime) * Dhms.s);
      var hasChanges = false;

      GameObject buffBadge;
      
      buffPanels.TryGetValue(value, out buffBadge);

      // A badge is visible when the time left is positive and below Dhms.d. System maintenance
      // also stays visible whenever its duration is above 1, which is false for the placeholder
      // values used for absent buffs.
      if (buffLeftTime > 0 && buffLeftTime < Dhms.d || value == BuffType.SYSTEM_MAINTENANCE && durationMs > 1) {
        if (buffBadge == null) {
          buffBadge = createBuffPanel(GetIconTexture(value), tooltipText, value);
          buffPanels.Add(value, buffBadge);
          hasChanges = true;
        }

        var timerStr = TimeSpanEx.formatTimer(buffLeftTime);
        var template = buffBadge.GetComponent<BuffTemplate>();
        template.UpdateProgress(timerStr, buffLeftTime / durationMs, activationLeftTime > 0);
      } else {
        if (buffBadge != null) {
          buffPanels.Remove(value);
          Destroy(buffBadge);
          hasChanges = true;
          
          // Removing the personal stop field badge also clears the building controller's state
          // cache.
          if (value == BuffType.PERSONAL_STOP_FIELD)
            WorldContext.i.buildingController.ClearStateCache();
        }
      }

      return hasChanges;
    }
  }
}
