/*
 * Fills the loading overlay's tip text and icon and plays its show and hide action scripts,
 * returning yieldable objects so that SceneLoader's coroutine waits until each animation
 * completes.
 */
using UnityEngine;
using UnityEngine.UI;
using ActionEngine;

/// <summary>
/// シーンローダーのディスプレイ
/// </summary>
public class SceneLoaderDisplay : MonoBehaviour
{
  [SerializeField]
  private Text tipText;
  [SerializeField]
  private Image tipIcon;
  [SerializeField]
  private AEScriptRunner showAEX;
  [SerializeField]
  private AEScriptRunner hideAEX;
  [SerializeField]
  private float delay = 0.3f;

  public void SetTipText(string text)
  {
    tipText.text = text;
  }

  public void SetTipIcon(Sprite icon)
  {
    tipIcon.sprite = icon;
    // Resizes the image to the sprite's pixel size.
    tipIcon.SetNativeSize();
  }

  public System.Object Coroutine_Show()
  {
    return AE.EnqueueAsForever(showAEX.Create(), null)
      .Play(true)
      .WaitForCompletion()
    ;
  }

  public System.Object Coroutine_Hide()
  {
    return AE.EnqueueAsForever(hideAEX.Create(), null)
      .Play(true)
      .WaitForCompletion()
    ;
  }
}
