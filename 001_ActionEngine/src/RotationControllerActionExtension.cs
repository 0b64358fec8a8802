/*
 * Bridges action scripts to the scene's rotation controller with begin, rotate and end commands.
 * Each handler reads its parameters at build time and appends a callback that drives the
 * controller at playback. It then appends an interval so later steps of the sequence wait for the
 * rotation.
 */
using DG.Tweening;
using UnityEngine;


public static class RotationControllerActionExtension {

  public static void Register() {
    ActionConverter.RegisterExtensionFunc ("RotationController.Begin", BeginRotation);
    ActionConverter.RegisterExtensionFunc ("RotationController.End", EndRotation);
    ActionConverter.RegisterExtensionFunc ("RotationController.Rotate", Rotate);
  }

  //「RotationController.Begin」type = extensionFunction action
  //  Add a "ang" attribute(optional)
  //  Add a "dur" attribute(optional)
  //
  //「RotationController.End」type = extensionFunction action
  //  Add a "dur" attribute(optional)
  //  Add a "adr" attribute(optional)
  //
  //「RotationController.Rotate」type = extensionFunction action
  //  Add a "rot" attribute(optional)
  //  Add a "dur" attribute(optional)
  //  Add a "pdr" attribute(optional)

  private static void BeginRotation (Sequence seq, ActionProps props, object obj) {
    MultiOrderedDictionary dict = (MultiOrderedDictionary)obj;
    float ang = props.GetFloat(props.GetProperty(dict, "ang", 30.0f));
    // The dur default is read from the controller when the action is built, not when it plays.
    float duration = props.GetFloat(props.GetProperty(dict, "dur", GameScene.instance.RotationController.angleInterpolationTime));
    float projection_dur = props.GetFloat(props.GetProperty(dict, "pdr", 0.5f));
    
    seq.AppendCallback (delegate {
      // The camera angle is sampled at playback, so the tilt is relative: a current x of 10 with
      // ang 30 asks for 40.
      Vector3 angle = ViewCamera.instance.angle;
      angle.x += ang;
      GameScene.instance.RotationController.BeginRotation(angle, duration, projection_dur);
    });

    // Only duration is waited for, so the projection time pdr can still be running when the next
    // step starts.
    seq.AppendInterval (duration);
  }

  private static void EndRotation (Sequence seq, ActionProps props, object obj) {
    MultiOrderedDictionary dict = (MultiOrderedDictionary)obj;
    float duration = props.GetFloat(props.GetProperty(dict, "dur", 0.3f));
    float alignDur = props.GetFloat(props.GetProperty(dict, "adr", -1.0f));
    // A negative adr, including the -1 default, means the controller's alignWaitTime is used.
    if (alignDur < 0.0f) {
      alignDur = GameScene.instance.RotationController.alignWaitTime;
    }
    
    seq.AppendCallback (delegate {
      GameScene.instance.RotationController.FinishRotation(ViewCamera.instance.angle, duration, alignDur);
    });

    // The wait covers both phases, e.g. dur 0.3 plus adr 0.5 blocks the sequence for 0.8 seconds.
    seq.AppendInterval (duration + alignDur);
  }

  private static void Rotate (Sequence seq, ActionProps props, object obj) {
    MultiOrderedDictionary dict = (MultiOrderedDictionary)obj;
    Vector3 rotation = props.GetVector3(props.GetProperty(dict, "rot", Vector3.zero));
    float duration = props.GetFloat(props.GetProperty(dict, "dur", GameScene.instance.RotationController.angleInterpolationTime));
    float prj_dur = props.GetFloat(props.GetProperty(dict, "pdr", 0.5f));

    object eas = props.GetProperty(dict, "eas", "OutQuad");
    object pes = props.GetProperty(dict, "pes", "OutBack");
    EaseFunction easeFunc = props.getCustomEase(eas);
    // When eas names a custom ease function, the enum ease is set to OutQuad and the function is
    // passed alongside it. Otherwise the enum is looked up by name and the function stays null.
    // pes follows the same rule with OutBack.
    Ease ease = easeFunc == null ? props.getEase(eas) : Ease.OutQuad;
    EaseFunction prjEaseFunc = props.getCustomEase(pes);
    Ease prjEase = prjEaseFunc == null ? props.getEase(pes) : Ease.OutBack;
    
    seq.AppendCallback (delegate {
      GameScene.instance.RotationController.UpdateRotation(rotation, duration, prj_dur, ease, easeFunc, prjEase, prjEaseFunc);
    });

    seq.AppendInterval (duration);
  }
}
