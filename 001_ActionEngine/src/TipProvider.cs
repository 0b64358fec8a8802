/*
 * Picks a random tip id from the localized "tips" ids and returns its text with the icon named
 * after that id, or the first icon when none matches.
 */
using System.Collections.Generic;
using UnityEngine;

public class TipProvider : MonoBehaviour
{
  public Sprite[] tipIcons;
  private List<string> tipIds_;

  void Awake()
  {
    tipIds_ = Locale.Instance.GetIds("tips");
  }

  public TipData PickTip() {
    var index = Random.Range(0, tipIds_.Count);
    var tipId = tipIds_[index];

    var text = Locale.Text("tips." + tipId);
    Sprite icon = tipIcons[0];
    for (int i = 0; i < tipIcons.Length; i++) {
      if (tipIcons[i].name == tipId) {
        icon = tipIcons[i];
      }
    }

    return new TipData() { text = text, icon = icon };
  }
}
