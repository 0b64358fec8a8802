/*
 * Provides action commands that fade a full-screen white overlay, plus a black overlay component
 * that builds its own show and hide actions. The fade-out and fade-in commands add a fixed target
 * alpha and a duration to the incoming dictionary and hand it to the general fade. That fade
 * activates the overlay before tweening its Image alpha.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public static class ScreenActionExtension {
  public static void Register() {
    // "Screen.White.Fade" is routed to the generic fade, so it uses its own alpha and duration.
    ActionConverter.RegisterExtensionFunc ("Screen.White.Fade", Screen_White_Fade);
    ActionConverter.RegisterExtensionFunc ("Screen.White.FadeOut", Screen_White_FadeOut);
    ActionConverter.RegisterExtensionFunc ("Screen.White.FadeIn", Screen_White_FadeIn);
  }

  //「Screen.White.Fade」type = extensionFunction action
  //  Add a "dur" attribute(optional)
  //  Add a "val" attribute(optional)
  //  Add a "eas" attribute(optional)
  //
  //「Screen.White.FadeOut」type = extensionFunction action
  //   Screen.White.Fade延長
  //「Screen.White.FadeIn」type = extensionFunction action
  //   Screen.White.Fade延長
  private static void Screen_White_Fade (Sequence seq, ActionProps props, object obj)
  {
    MultiOrderedDictionary dict = (MultiOrderedDictionary)obj;
    float duration = props.GetFloat(props.GetProperty(dict, "dur", 0.5f));
    float alpha = props.GetFloat(props.GetProperty(dict, "val", 1.0f));
    object ease = props.GetProperty(dict, "eas", "Unset");
    
    // The overlay and its Image are looked up when the action is built, so WhiteBoard.instance
    // must already exist at that time.
    GameObject board = WhiteBoard.instance.gameObject;
    Image img = board.GetComponent<Image>();

    seq.AppendCallback(() => {board.SetActive(true);});
    // The tween is created at build time and appended after the activation callback, so the board
    // is active before its alpha starts changing.
    var fade = img.DOFade(alpha, duration);
    props.SetEase(fade, ease);
    seq.Append(fade);
  }
  private static void Screen_White_FadeOut(Sequence seq, ActionProps props, object obj)
  {
    MultiOrderedDictionary dict = (MultiOrderedDictionary)obj;
    dict.Add("val", 1.0f);
    // Reads dur with the fade-out default of 0.1 and adds it back so the shared fade receives it.
    float duration = props.GetFloat(props.GetProperty(dict, "dur", 0.1f));
    dict.Add("dur", duration);
    Screen_White_Fade(seq, props, obj);
  }
  private static void Screen_White_FadeIn(Sequence seq, ActionProps props, object obj)
  {
    MultiOrderedDictionary dict = (MultiOrderedDictionary)obj;
    dict.Add("val", 0f);
    float duration = props.GetFloat(props.GetProperty(dict, "dur", 0.05f));
    dict.Add("dur", duration);
    Screen_White_Fade(seq, props, obj);

    // Fading in to alpha 0 and then deactivating the board happen in this order, so the board is
    // hidden only after the fade has finished.
    GameObject board = WhiteBoard.instance.gameObject;
    seq.AppendCallback(() => {board.SetActive(false);});
  }
}

public class BlackBoard : MonoBehaviour
{
  private static BlackBoard instance_;
  public static BlackBoard instance {
    get { return instance_; }
  }

  void Awake() {
    // Stores the singleton and hides the board, so it stays invisible until show or a show action
    // runs.
    instance_ = this;
    this.gameObject.SetActive(false);
  }

  public void show(float alpha)
  {
    Color col = this.gameObject.GetComponent<Image>().color;
    this.gameObject.GetComponent<Image>().color = new Color(col.r, col.g, col.b, alpha);
    this.gameObject.SetActive(true);
  }

  public void hide()
  {
    this.gameObject.SetActive(false);
    // Resets alpha to 0 while keeping the colour, so a later show starts from transparent.
    Color col = this.gameObject.GetComponent<Image>().color;
    this.gameObject.GetComponent<Image>().color = new Color(col.r, col.g, col.b, 0.0f);
  }

  public ActionConverter makeShowAction(float duration=0.3f, float alpha=0.4f)
  {
    // Loads a stored action by name and binds self, $duration and $alpha as its variables;
    // makeHideAction does the same without alpha.
    return ActionConverter.load(ActionManager.Get("action_show_blackboard"),
                         new Dictionary<string,object>(){{"self",gameObject}, {"$duration",duration}, {"$alpha", alpha}}
    ).SetUnscaled(true);
  }
  public ActionConverter makeHideAction(float duration=0.3f)
  {
    return ActionConverter.load(ActionManager.Get("action_hide_blackboard"),
                         new Dictionary<string,object>(){{"self", this.gameObject}, {"$duration",duration}}
    ).SetUnscaled(true);
  }

}
