/*
 * A dialog that adds nothing to DialogBehaviour except returning true from DeactivateWorld.
 */
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Component.Localization;
using ElriVex.Controller;
using ElriVex.Main;
using Service;
using UnityEngine;
using Util;

namespace ElriVex.UI {
  public class QuestPanel : DialogBehaviour {
    protected override bool DeactivateWorld() {
      return true;
    }
  }
}
