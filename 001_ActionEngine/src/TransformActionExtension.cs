/*
 * Provides position, rotation and scale shake commands for action scripts. The three entry points
 * differ only in the type code they pass to one shared builder. The builder reads the attributes,
 * creates the matching DOTween shake on the target's transform and appends it, so the sequence
 * waits for the whole shake.
 */
using DG.Tweening;
using UnityEngine;


public static class TransformActionExtension {

  public static void Register() {
    ActionConverter.RegisterExtensionFunc ("ShakePosition", ShakePosition);
    ActionConverter.RegisterExtensionFunc ("ShakeRotation", ShakeRotation);
    ActionConverter.RegisterExtensionFunc ("ShakeScale", ShakeScale);
  }

  //「ShakePosition」type = extensionFunction action
  //  Add a "dur" attribute(optional) 
  //  Add a "str" attribute(optional)
  //  Add a "vib" attribute(optional)
  //  Add a "rnd" attribute(optional)
  //  Add a "eas" attribute(optional)
  //
  //「ShakeRotation」type = extensionFunction action
  //「ShakeScale」type = extensionFunction action
  private static void ShakePosition (Sequence seq, ActionProps props, object obj) {
    _ShakeWrapper(seq, props, obj, "pos");
  }
  private static void ShakeRotation (Sequence seq, ActionProps props, object obj) {
    _ShakeWrapper(seq, props, obj, "rot");
  }
  private static void ShakeScale (Sequence seq, ActionProps props, object obj) {
    _ShakeWrapper(seq, props, obj, "scl");
  }

  private static void _ShakeWrapper (Sequence seq, ActionProps props, object obj, string type) {
    MultiOrderedDictionary dict = (MultiOrderedDictionary)obj;
    // The target is resolved when the action is built, and its transform is the one the tween
    // shakes.
    GameObject self = props.GetTargetGameObject(dict);
    float duration = props.GetFloat(props.GetProperty(dict, "dur", 1f));
    int vibrate = props.GetInt(props.GetProperty(dict, "vib", 10));
    float randomness = props.GetFloat(props.GetProperty(dict, "rnd", 90f));
    object ease = props.GetProperty(dict, "eas", "Unset");
    // Defaults are 1 second, strength 1, vibrato 10 and randomness 90. Strength is a single number
    // applied on every axis.
    float strength = props.GetFloat (props.GetProperty (dict, "str", 1f));
    Tweener shake = null;
    if (type == "pos") {
      shake = self.transform.DOShakePosition(duration, strength: strength, vibrato: vibrate, randomness: randomness);
    } else if (type == "rot") {
      shake = self.transform.DOShakeRotation(duration, strength: strength, vibrato: vibrate, randomness: randomness);
    } else if (type == "scl") {
      shake = self.transform.DOShakeScale(duration, strength: strength, vibrato: vibrate, randomness: randomness);
    }
    // The ease is set on the tweener before it is appended to the sequence.
    props.SetEase(shake, ease);
    seq.Append(shake);
  }
}
