/*
 * Exposes the view camera and its focus controller to action scripts: focus targets, focus alpha,
 * projection size, shaking, moving speed and locking. Most handlers read attributes when the
 * action is built and append a callback that changes the camera singletons when playback reaches
 * it. SetFocusAlpha instead appends a tween, and the size and shake commands can append an
 * interval so later steps wait. Several commands are registered under both an older name and a
 * ViewCamera-prefixed name that share one handler.
 */
using System;
using DG.Tweening;
using UnityEngine;


public static class ViewCameraActionExtension {

  public static void Register() {
    ActionConverter.RegisterExtensionFunc ("ViewCameraFocus", Focus);
    ActionConverter.RegisterExtensionFunc ("ClearViewCameraFocus", ClearViewCameraFocus);
    ActionConverter.RegisterExtensionFunc ("AddViewCameraFocus", AddViewCameraFocus);
    ActionConverter.RegisterExtensionFunc ("SetProjectionSize", SetProjectionSize);
    ActionConverter.RegisterExtensionFunc ("ShakeCamera", ShakeCamera);

    // The prefixed names reuse the same handlers as the older names above, so both spellings
    // behave identically.
    ActionConverter.RegisterExtensionFunc ("ViewCamera.Focus", Focus);
    ActionConverter.RegisterExtensionFunc ("ViewCamera.ClearFocus", ClearViewCameraFocus);
    ActionConverter.RegisterExtensionFunc ("ViewCamera.AddFocus", AddViewCameraFocus);
    ActionConverter.RegisterExtensionFunc ("ViewCamera.RemoveFocus", RemoveViewCameraFocus);
    ActionConverter.RegisterExtensionFunc ("ViewCamera.SetFocusAlpha", SetFocusAlpha);
    ActionConverter.RegisterExtensionFunc ("ViewCamera.SetProjectionSize", SetProjectionSize);
    ActionConverter.RegisterExtensionFunc ("ViewCamera.SetForceNormalProjectionSize", SetForceNormalProjectionSize);
    ActionConverter.RegisterExtensionFunc ("ViewCamera.RestoreProjectionSize", RestoreProjectionSize);
    ActionConverter.RegisterExtensionFunc ("ViewCamera.ShakeCamera", ShakeCamera);
    ActionConverter.RegisterExtensionFunc ("ViewCamera.SetMovingSpeed", SetMovingSpeed);
    ActionConverter.RegisterExtensionFunc ("ViewCamera.RestoreMovingSpeed", RestoreMovingSpeed);
    ActionConverter.RegisterExtensionFunc ("ViewCamera.Lock", Lock);
    ActionConverter.RegisterExtensionFunc ("ViewCamera.Unlock", Unlock);
    ActionConverter.RegisterExtensionFunc ("ViewCamera.FocusNow", FocusNow);

  }

  //「ViewCameraFocus」type = extensionFunction action
  //  Add a "center" attribute(optional)
  private static void Focus (Sequence seq, ActionProps props, object obj) {
    MultiOrderedDictionary dict = (MultiOrderedDictionary)obj;
    // Without a center attribute, the default is the flag's value at build time. The callback then
    // writes back that earlier value, even if the flag changed in between.
    bool center = props.GetBool(props.GetProperty(dict, "center", ViewCameraFocus.instance.isCenterFocusing));
    
    seq.AppendCallback (delegate {
      ViewCameraFocus.instance.isCenterFocusing = center;
    });
  }
 
  //「ViewCamera.SetFocusAlpha」type = extensionFunction action
  //  Add a "val" attribute(optional)
  //  Add a "dur" attribute(optional)
  //  Add a "eas" attribute(optional)
  //
  private static void SetFocusAlpha (Sequence seq, ActionProps props, object obj) {
    MultiOrderedDictionary dict = (MultiOrderedDictionary)obj;
    Vector3 val = props.GetVector3(props.GetProperty(dict, "val", Vector3.zero));
    float duration = props.GetFloat(props.GetProperty(dict, "dur", 1f));
    object ease = props.GetProperty(dict, "eas", "Unset");

    // A zero duration sets the value directly instead of building a zero-length tween.
    if(duration == 0f) {
      seq.AppendCallback (delegate {
          ViewCameraFocus.instance.focusAlpha = val;
      });
      return;
    }

    // The getter is read when the tween starts, so it animates from whatever focus alpha is
    // current at that point of playback to val.
    var tween = DOTween.To(()=> ViewCameraFocus.instance.focusAlpha, x=> ViewCameraFocus.instance.focusAlpha = x, val, duration);
    props.SetEase(tween, ease);
    seq.Append(tween);
  }
  
  //「ClearViewCameraFocus」type = extensionFunction action
  //
  //「AddViewCameraFocus」type = extensionFunction action
  //  Add a "key" attribute(optional)
  //  Add a "pos" or "tag" attribute(pos)
  private static void ClearViewCameraFocus (Sequence seq, ActionProps props, object obj) {
    seq.AppendCallback (delegate {
      ViewCameraFocus.instance.ClearFocusTargets();
    });
  }

  private static void AddViewCameraFocus (Sequence seq, ActionProps props, object obj) {
    MultiOrderedDictionary dict = (MultiOrderedDictionary)obj;
    // A pos attribute adds a position under a key, defaulting to tempKey. Without pos, the target
    // object's transform is added instead.
    if (dict.Contains("pos")) {
      string key = props.GetString(props.GetProperty(dict, "key", "tempKey"));
      Vector3 pos = props.GetVector3(props.GetProperty(dict, "pos", Vector3.zero));
      
      seq.AppendCallback (delegate {
        ViewCameraFocus.instance.AddToFocusTarget(key, pos);
      });
      return;
    }

    GameObject game_obj = props.GetTargetGameObject(dict);
    
    seq.AppendCallback (delegate {
      ViewCameraFocus.instance.AddToFocusTarget(game_obj.transform);
    });
  }
  
  //「RemoveViewCameraFocus」type = extensionFunction action
  //  Add a "key" attribute(optional)
  private static void RemoveViewCameraFocus (Sequence seq, ActionProps props, object obj) {
    MultiOrderedDictionary dict = (MultiOrderedDictionary)obj;
    // The tempKey default matches AddViewCameraFocus, so a keyless add and a keyless remove refer
    // to the same entry.
    string key = props.GetString(props.GetProperty(dict, "key", "tempKey"));
    
    seq.AppendCallback (delegate {
      ViewCameraFocus.instance.RemoveFromFocusTarget(key);
    });
  }

  //「SetProjectionSize」type = extensionFunction action
  //  Add a "val" attribute(optional)
  //  Add a "dur" attribute(optional)
  //  Add a "blk" attribute(optional)
  //  Add a "eas" attribute(optional)
  private static void SetProjectionSize (Sequence seq, ActionProps props, object obj) {
    MultiOrderedDictionary dict = (MultiOrderedDictionary)obj;
    float val = props.GetFloat (props.GetProperty (dict, "val", 4.5f));
    float duration = props.GetFloat (props.GetProperty (dict, "dur", 1f));
    bool isBlock = props.GetBool (props.GetProperty (dict, "blk", true));
    object ease = props.GetProperty(dict, "eas", "OutBack");
    EaseFunction custom = props.getCustomEase(ease);
    // A custom ease function comes with OutBack as its enum. Otherwise the named enum is used and
    // custom stays null.
    Ease eas = custom == null ? props.getEase(ease) : Ease.OutBack;

    seq.AppendCallback (delegate {
      ViewCamera.instance.SwitchProjectionSize (val, duration, true, eas, custom);
    });
    
    // blk defaults to true here, so the sequence waits dur seconds for the size change unless blk
    // is false.
    if (isBlock) {
      seq.AppendInterval (duration);
    }
  }

  private static void SetForceNormalProjectionSize (Sequence seq, ActionProps props, object obj) {
    // Takes a bare number, not a dictionary.
    float val = props.GetFloat (obj);
    
    seq.AppendCallback (delegate {
      ViewCamera.instance.forceNormalProjectionSize = val;
    });
  }

  private static void RestoreProjectionSize (Sequence seq, ActionProps props, object obj) {
    MultiOrderedDictionary dict = (MultiOrderedDictionary)obj;
    float duration = props.GetFloat (props.GetProperty (dict, "dur", 1f));
    bool isBlock = props.GetBool (props.GetProperty (dict, "blk", true));
    
    seq.AppendCallback (delegate {
      // The normal size is looked up at playback, so it follows the view type current when the
      // step runs. The ease is fixed to OutBack.
      float val = ViewCamera.instance.GetNormalProjectionSizeByCurrentViewType();
      ViewCamera.instance.SwitchProjectionSize (val, duration, true, Ease.OutBack);
    });
    
    if (isBlock) {
      seq.AppendInterval (duration);
    }
  }

  //「ShakeCamera」type = extensionFunction action
  //  Add a "val" attribute(optional)
  //  Add a "dur" attribute(optional)
  //  Add a "blk" attribute(optional)
  private static void ShakeCamera (Sequence seq, ActionProps props, object obj) {
    MultiOrderedDictionary dict = (MultiOrderedDictionary)obj;
    float val =  props.GetFloat (props.GetProperty (dict, "val", 10f));
    float duration = props.GetFloat (props.GetProperty (dict, "dur", 1f));
    // Unlike the size commands, blk defaults to false, so a shake runs alongside later steps
    // unless blocking is requested.
    bool isBlock = props.GetBool (props.GetProperty (dict, "blk", false));
    
    seq.AppendCallback (delegate {
      ViewCamera.instance.Shake(val, duration);
    });
    
    if (isBlock) {
      seq.AppendInterval (duration);
    }
  }

  //「SetMovingSpeed」type = extensionFunction action
  //  Add a "spd" attribute(optional)
  private static void SetMovingSpeed (Sequence seq, ActionProps props, object obj) {
    MultiOrderedDictionary dict = (MultiOrderedDictionary)obj;
    // spd defaults to 3; RestoreMovingSpeed leaves the reset value to the focus controller.
    float spd = props.GetFloat (props.GetProperty (dict, "spd", 3f));
    
    seq.AppendCallback (delegate {
      ViewCameraFocus.instance.movingSpeed = spd;
    });
  }
  //「RestoreMovingSpeed」type = extensionFunction action
  private static void RestoreMovingSpeed (Sequence seq, ActionProps props, object obj) {
    seq.AppendCallback (delegate {
      ViewCameraFocus.instance.RestoreMovingSpeed ();
    });
  }

  //「ViewCamera.Lock」type = extensionFunction Action
  //  Add a string value or a vector3 value
  //
  //「ViewCamera.Unlock」type = extensionFunction Action
  //
  //「ViewCamera.FocusNow」type = extensionFunction Action
  private static void Lock(Sequence seq, ActionProps props, object obj) {
    Vector3 targetPos = Vector3.zero;
    // A dictionary locks on the target object's position sampled at build time, so later movement
    // of that object is not followed. Any other value is read as a vector.
    if (obj is MultiOrderedDictionary) {
      MultiOrderedDictionary dict = (MultiOrderedDictionary)obj;
      GameObject targetObj = props.GetTargetGameObject(dict);
      targetPos = targetObj.transform.position;
    } else {
      targetPos = props.GetVector3(obj);
    }
    
    seq.AppendCallback (delegate {
      ViewCameraFocus.instance.Lock(targetPos);
    });
  }

  private static void Unlock(Sequence seq, ActionProps props, object obj) {
    // Unlock and FocusNow take no parameters and only forward to the focus controller at playback.
    seq.AppendCallback (delegate {
      ViewCameraFocus.instance.Unlock();
    });
  }

  private static void FocusNow(Sequence seq, ActionProps props, object obj) {
    seq.AppendCallback (delegate {
      ViewCameraFocus.instance.FocusNow();
    });
  }
}
