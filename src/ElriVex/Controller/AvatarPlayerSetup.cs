/*
 * Drives the avatar customization screen: it builds a random look on first setup, or decodes a
 * saved appearance integer, and lets the player change one category at a time. ApplyGenderAndRace
 * replaces the avatar model, which is the only source of the colour and texture arrays that the
 * index fields point into. Roll and UpdateStyle push index changes to that model, and
 * UpdateColorCircle mirrors the selected category in a preview circle. Submit packs the indices
 * back into one integer, saves it through the player service, and then refreshes the world views
 * or the account screen.
 */
using System.Collections.Generic;
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Controller.Avatar;
using ElriVex.Main;
using UnityEngine;
using UnityEngine.UI;
using ElriVex.Screens;
using ElriVex.UI;
using Service;
using static Util.ClientTracking;

namespace ElriVex.Controller {
  public class AvatarPlayerSetup : MonoBehaviour {

    public GameObject avatarsContainer;
    public RawImage colorCircle;
    public RawImage genderIcon;
    public GameObject backButton;
    public Texture2D circleTexture;
    public Texture2D maleIcon;
    public Texture2D femaleIcon;
    public Texture2D mageIcon;
    public Texture2D assasinIcon;

    /// <summary>
    /// The model instantiated by ApplyGenderAndRace; its SkinColor, HairColor and other arrays set
    /// the range of each index below.
    /// </summary>
    AvatarItemSetup _avatarRoot;

    int _genderIndex;
    int _raceIndex;
    /// <summary>
    /// These constants match the typeIdx values handled by Roll and UpdateColorCircle.
    /// </summary>
    const int GenderIndex = 0;
    const int RaceIndex = 1;

    int _skinIndex;
    int _hairIndex;
    int _eyesIndex;
    int _jacketIndex;
    int _trousersIndex;
    int _shoesIndex;
    int _backpackIndex;
    const int SkinIndex = 2;
    const int HairIndex = 3;
    const int EyeIndex = 4;
    const int JacketIndex = 5;
    const int TrousersIndex = 6;
    const int ShoesIndex = 7;
    const int BackpackIndex = 8;

    public List<AvatarSetupButton> buttons;

    /// <summary>
    /// Starts at -1, so no selection button is highlighted and the colour circle stays white until
    /// SetTypeIdx runs.
    /// </summary>
    int _typeIdx = -1;

    /// <summary>
    /// The last appearance passed to SetupAvatar, kept so Close can throw away unsaved edits.
    /// </summary>
    int _appearDetails;

    public float rotationSpeed = 2;

    /// <summary>
    /// The model must be created first, because GenerateRandom reads array lengths from it; the
    /// back button is hidden because no saved look exists to return to.
    /// </summary>
    public void Initialize() {
      ApplyGenderAndRace(Random.Range(0, 2), Random.Range(0, 2));

      _skinIndex = 0;
      _hairIndex = 0;
      _eyesIndex = 0;
      _jacketIndex = 0;
      _trousersIndex = 0;
      _shoesIndex = 0;
      _backpackIndex = 0;

      UpdateStyle();
      SetTypeIdx(0, false);
      backButton.SetActive(false);

      GenerateRandom();
    }

    static readonly Color ColorBoy = GameObjectEx.IntToColor(0x005FFF);
    static readonly Color ColorGirl = GameObjectEx.IntToColor(0xFF00A3);
    
    /// <summary>
    /// Decodes the packed format that Submit writes: bit 0 is gender and bits 1–2 are race, so 5
    /// (binary 101) gives gender 1 and race 2. The model's own UpdateStyle returns the seven
    /// remaining indices in the order skin, hair, eyes, jacket, trousers, shoes, backpack.
    /// </summary>
    public void SetupAvatar(int appearDetails) {
      _appearDetails = appearDetails;

      int gender = appearDetails & 0x01;
      int race = appearDetails >> 1 & 0x03;
      ApplyGenderAndRace(gender, race);

      int[] values = _avatarRoot.UpdateStyle(appearDetails);
      backButton.SetActive(true);
      
      SetTypeIdx(0, false);

      _genderIndex = gender;
      _raceIndex = race;
      _skinIndex = values[0];
      _hairIndex = values[1];
      _eyesIndex = values[2];
      _jacketIndex = values[3];
      _trousersIndex = values[4];
      _shoesIndex = values[5];
      _backpackIndex = values[6];
    }

    /// <summary>
    /// setup avatar + setup buttons
    /// </summary>
    void UpdateStyle() {
      _avatarRoot.UpdateStyle(_skinIndex, _hairIndex, _eyesIndex, _jacketIndex,  _trousersIndex, _shoesIndex, _backpackIndex);
      UpdateColorCircle();
    }

    /// <summary>
    /// Fires the command event, then destroys the current model and instantiates the prefab for
    /// this gender and race; the other indices are kept and reapplied by the caller's UpdateStyle.
    /// </summary>
    void ApplyGenderAndRace(int gender, int race) {
      new AvatarPlayerGenderRace(gender, race).Fire();
      
      _genderIndex = gender;
      _raceIndex = race;
      avatarsContainer.ClearChildren();

      var avatarType = FUserInfo.GetAvatarAppearType(gender, race);
      _avatarRoot = Prefabs.creatures.InstantiateAvatarByType(avatarType, avatarsContainer.transform).GetComponent<AvatarItemSetup>();
    }
    
    #region -- manet btns -------------------------------------
    public void RollRight() {
      Roll(_typeIdx, true);
    }

    public void RollLeft() {
      Roll(_typeIdx, false);
    }
    
    /// <summary>
    /// Used by the category buttons: selecting a category also steps it forward once.
    /// </summary>
    public void SetTypeIdx(int typeIdx) {
      SetTypeIdx(typeIdx, true);
    }

    // typeIdx == 0 - body (gender skin)
    // typeIdx == 1 - race
    // typeIdx == 2 - skinColorIndex
    // typeIdx == 3 - hairColorIndex
    // typeIdx == 4 - eyesColorIndex
    // typeIdx == 5/6/7/8 thigns parting
    void SetTypeIdx(int typeIdx, bool roll) {
      // The button list is matched to typeIdx by position, so buttons[i] must belong to category
      // i.
      _typeIdx = typeIdx;

      for (var i = 0; i < buttons.Count; i++) {
        buttons[i].selection.gameObject.SetActive(_typeIdx == i);
      }
      
      if (roll) Roll(typeIdx, true);
      UpdateColorCircle();
    }

    void Roll(int typeIdx, bool right) {
      new AvatarPlayerRoll(typeIdx, right).Fire();
      // Cases 0 and 1 switch between the values 0 and 1; a race of 2 or 3 from a decoded
      // appearance becomes 0. Cases 2–8 step the index and wrap at the model's array length.
      switch (typeIdx) {
        // typeIdx == 0 - body (gender skin)
        case 0:
          ApplyGenderAndRace(_genderIndex == 0 ? 1 : 0, _raceIndex);
          break;

        case 1:
          ApplyGenderAndRace(_genderIndex, _raceIndex == 0 ? 1 : 0);
          break;

        case 2:
          _skinIndex = getNextIndex(_skinIndex, _avatarRoot.SkinColor.Length, right);
          break;

        case 3:
          _hairIndex = getNextIndex(_hairIndex, _avatarRoot.HairColor.Length, right);
          break;

        case 4:
          _eyesIndex = getNextIndex(_eyesIndex, _avatarRoot.EyesColor.Length, right);
          break;

        case 5:
          _jacketIndex = getNextIndex(_jacketIndex, _avatarRoot.JacketTextures.Length, right);
          break;

        case 6:
          _trousersIndex = getNextIndex(_trousersIndex, _avatarRoot.TrousersTextures.Length, right);
          break;
        
        case 7:
          _shoesIndex = getNextIndex(_shoesIndex, _avatarRoot.ShoesTextures.Length, right);
          break;

        case 8:
          _backpackIndex = getNextIndex(_backpackIndex, _avatarRoot.BackpackTextures.Length, right);
          break;
      }

      // Reapplies every index to the model, which may be newly instantiated after a gender or race
      // change.
      UpdateStyle();
    }

    void UpdateColorCircle() {
      var color = Color.white;
      Texture2D texture = circleTexture;
      genderIcon.gameObject.SetActive(false);

      // Categories 0 and 1 show an icon instead of a colour; categories 2–8 read the colour at the
      // current index from the model, and any other value leaves the circle white.
      if (_typeIdx == 0) {
        genderIcon.gameObject.SetActive(true);
        genderIcon.texture = _genderIndex == 0 ? maleIcon : femaleIcon;
        genderIcon.color = _genderIndex == 0 ? ColorBoy : ColorGirl;
      } else if (_typeIdx == 1) {
        genderIcon.gameObject.SetActive(true);
        genderIcon.texture = _raceIndex == 0 ? mageIcon : assasinIcon;
        genderIcon.color = Color.black;
      } else if (_typeIdx == 2) {
        color = _avatarRoot.SkinColor[_skinIndex];
      } else if (_typeIdx == 3) {
        color = _avatarRoot.HairColor[_hairIndex];
      } else if (_typeIdx == 4) {
        color = _avatarRoot.EyesColor[_eyesIndex];
      } else if (_typeIdx == 5) {
        color = _avatarRoot.JacketColors[_jacketIndex];
      } else if (_typeIdx == 6) {
        color = _avatarRoot.TrousersColors[_trousersIndex];
      } else if (_typeIdx == 7) {
        color = _avatarRoot.ShoesColors[_shoesIndex];
      } else if (_typeIdx == 8) {
        color = _avatarRoot.BackpackColors[_backpackIndex];
      }

      colorCircle.texture = texture;
      // Alpha is forced to 1 so a transparent entry in the palette still shows in the preview.
      colorCircle.color = new Color(color.r, color.g, color.b, 1f);
    }

    /// <summary>
    /// Wraps in both directions: with arraySize 4, increasing from 3 gives 0 and decreasing from 0
    /// gives 3.
    /// </summary>
    int getNextIndex(int idx, int arraySize, bool increase) {
      if (increase) return idx + 1 < arraySize ? idx + 1 : 0;
      return idx == 0 ? arraySize - 1 : idx - 1;
    }

    public void GenerateRandom() {
      _skinIndex = Random.Range(0, _avatarRoot.SkinColor.Length);
      _hairIndex = Random.Range(0, _avatarRoot.HairColor.Length);
      _eyesIndex = Random.Range(0, _avatarRoot.EyesColor.Length);
      _jacketIndex = Random.Range(0, _avatarRoot.JacketTextures.Length);
      _trousersIndex = Random.Range(0, _avatarRoot.TrousersTextures.Length);
      _shoesIndex = Random.Range(0, _avatarRoot.ShoesTextures.Length);
      _backpackIndex = Random.Range(0, _avatarRoot.BackpackTextures.Length);

      UpdateStyle();
    }

    /// <summary>
    /// Restores the model from the last loaded appearance before going back to the account screen,
    /// so unsubmitted changes are not kept.
    /// </summary>
    public void Close() {
      SetupAvatar(_appearDetails);
      
      GameContext.i.ShowScreen(Prefabs.screen.account, 
        screen => {
          var accountScreen = screen.GetComponent<AccountPanelScreen>();
          accountScreen.Prepare(true);
        },
        screen => {}
      );
    }

    public void Submit() {
      // Shift binds tighter than |, so each field takes its own slot: gender bit 0, race bits 1–2,
      // then three bits each from bit 3 for skin up to bit 21 for backpack. Each three-bit slot
      // holds indices 0–7. For example, gender 1, race 1, skin 2 gives 1 | 2 | 16 = 19.
      var avatarAppearanceDetails = _genderIndex | _raceIndex << 1 | _skinIndex << 3 | _hairIndex << 6 | _eyesIndex << 9 | _jacketIndex << 12 | _trousersIndex << 15 | _shoesIndex << 18 | _backpackIndex << 21;
      new AvatarPlayerSubmit(avatarAppearanceDetails).Fire();
      Services.player.SaveUserSettings(avatarAppearanceDetails)
        .OnSuccess(Void => {
          // The profile copy is updated only after the server accepts the save.
          UserProfile.userInfo.avatarAppearanceDetails = avatarAppearanceDetails;
          // If no world is loaded yet, the world screen is shown first and the views are updated
          // through WorldContext.i after that call; otherwise the views are refreshed in place and
          // the account screen is shown again.
          if (WorldContext.i == null || !WorldContext.i.IsLoaded()) {
            GameContext.i.ShowWorldScreen(false);
            WorldContext.i.avatarController.UpdateView(avatarAppearanceDetails);
            WorldContext.i.AvaSmallPanel.UpdateView(avatarAppearanceDetails);
          } else {
            WorldContext.i.avatarController.UpdateView(avatarAppearanceDetails);
            WorldContext.i.AvaSmallPanel.UpdateView(avatarAppearanceDetails);

            GameContext.i.ShowScreen(Prefabs.screen.account,
              screen => {
                var accountScreen = screen.GetComponent<AccountPanelScreen>();
                accountScreen.Prepare(true);                
              },
              screen => {}
            );
          }
        })
        .OnFail(FadeNotification.ShowError);
    }
    
    #endregion     -- main btns -------------------------------------
  }
}
