using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Component.Localization;
using ElriVex.Controller;
using ElriVex.Main;
using Gen;
using Util;

namespace ElriVex.UI.Magic {
  public class MagicDialog : DialogBehaviour {

    /// <summary>
    /// The EventBus subscription lives only between OnShow and OnHide, keeping the two in pairs.
    /// </summary>
    public override void OnShow() {
      base.OnShow();
      // Register EventBus listener only when dialog opened or it will spy all the time
      EventBus.ALTAR_RECIPE_SELECTED.Subscribe(PutAltar);
      // Scroll inventory list to start
      gameObject.GetComponentInChildren<RuneListController>(true).viewport.ScrollToTop();
      // Both lists are searched including inactive children, so the reset works even while hidden.
      gameObject.GetComponentInChildren<RecipeListController>(true).gameObject.ScrollToTop();
    }

    public override void OnHide() {
      EventBus.ALTAR_RECIPE_SELECTED.Unsubscribe(PutAltar);
      base.OnHide();
    }

    // event from other controller, listened by this
    private void PutAltar(RecipeType recipeName) {
      // A player may own only one altar; a null altarCoords means none is placed yet.
      if (UserProfile.avaUpdate.altarCoords == null) {
        WorldContext.i.PutAltarPanel.ShowWithRecipe(recipeName);
        return;
      }
      FadeNotification.ShowError(
        LocalizationManager.GetLocalizedValue("key.error.youAlreadyHaveAltar"));
    }
    
    /// <summary>
    /// While open, the world is deactivated.
    /// </summary>
    protected override bool DeactivateWorld() {
      return true;
    }
  }
}
