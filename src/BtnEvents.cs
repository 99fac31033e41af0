/*
 * Lays out and refreshes the pet buttons on a panel. Each time the component is enabled, it hides
 * every button in Btns, reactivates and centers one button per pet entry, and then sets each
 * button's sprites from that pet's unit name.
 */
using UnityEngine;
using System.Collections.Generic;

public class BtnEvents : MonoBehaviour
{
  public static BtnEvents self;

  public List<GameObject> Btns = new List<GameObject>();

  void OnEnable()
  {
    // The static reference points at the most recently enabled instance.
    self = this;

    UpdatePanelIcons();
  }

  /// <summary>
  /// パネルのアイコン群を更新
  /// </summary>
  public void UpdatePanelIcons()
  {
    UpdateButtons();
    UpdateIcons();
  }

  void UpdateButtons()
  {
    // Hiding every button first keeps buttons past the pet count hidden, so Btns needs at least
    // LengthPetInfo entries.
    ButtonsDisable();
    for (int i = 0; i < PetManager.LengthPetInfo; i++)
    {
      SetButtonPosition(i);
    }
  }

  /// <summary>
  /// ペットアイコンを更新
  /// </summary>
  void UpdateIcons()
  {
    // ペットアイコンを変更
    for (int i = 0; i < PetManager.LengthPetInfo; i++)
    {
      ChangeIcons(i);
    }
  }

  /// <summary>
  /// ボタンを非アクティブ
  /// </summary>
  void ButtonsDisable()
  {
    foreach (var btns in Btns)
    {
      btns.gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// 番号のアイコンに変更
  /// </summary>
  /// <param name="num"></param>
  void ChangeIcons(int num)
  {
    // A missing manager or an empty slot leaves that button's sprites unchanged.
    if (PetManager.instance == null || PetManager.instance.petInfos[num] == null)
      return;

    UISprite petBtnIcon = GameWindow.instance.PetButtons[num].GetComponent<UISprite>();
    UISprite gray = GameWindow.instance.PetButtonIconBg[num].GetComponent<UISprite>();
    if (petBtnIcon == null || gray == null) return;

    string str = "Icon_" + PetManager.instance.petInfos[num].unitName;
    GameWindow.instance.PetButtons[num].normalSprite = str;
    petBtnIcon.spriteName = str;
    gray.spriteName = str + "_gray";
  }

  /// <summary>
  /// 設置位置決定
  /// </summary>
  /// <param name="num"></param>
  void SetButtonPosition(int num)
  {
    // アクティブを戻す
    Btns[num].SetActive(true);

    UIButton uiBtn = GameWindow.instance.PetButtons[0];
    float _interval = uiBtn.GetComponent<UIWidget>().localSize.x * uiBtn.transform.localScale.x + 10;
    // The spacing comes from button 0's scaled width plus 10. With a width of 100 and 3 pets, the
    // interval is 110 and the positions are -110, 0 and 110, centered on zero.
    float _xpos = (num + 0.5f) * _interval - _interval * PetManager.LengthPetInfo * 0.5f;
    Btns[num].transform.localPosition = new Vector3(_xpos, 0, 0);
  }
}
