/*
 * Adds a command that tweens a world object's Gray value through DOTween as part of an action
 * sequence.
 */
using DG.Tweening;
using UnityEngine;


public static class WorldObjectActionExtension {

  public static void Register() {
    ActionConverter.RegisterExtensionFunc ("WorldObject.Gray", Gray);
  }

  //「WorldObject.Gray」type = extensionFunction action
  //  Add a "dur" attribute(optional)
  //  Add a "val" attribute(optional)
  private static void Gray (Sequence seq, ActionProps props, object obj) {
    MultiOrderedDictionary dict = (MultiOrderedDictionary)obj;
    GameObject targetObj = props.GetTargetGameObject(dict);
    float duration = props.GetFloat(props.GetProperty(dict, "dur", 1f));
    float value = props.GetFloat(props.GetProperty(dict, "val", 1f));

    // The component is fetched at build time. The tween runs from the Gray value current when it
    // starts to val, which defaults to 1 over 1 second.
    WorldObject2 worldObj = targetObj.GetComponent<WorldObject2>();
    
    var tween = DOTween.To(()=> worldObj.Gray, x=> worldObj.Gray = x, value, duration);
    seq.Append(tween);
  }
}
