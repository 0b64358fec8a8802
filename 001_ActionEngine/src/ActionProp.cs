/*
 * Serializable entries, each holding a key and a value, that write that value into a dictionary of
 * the kind ActionConverter.load accepts as default properties. Subclasses only decide how the
 * value is produced. FillTargetDict stores it under key and replaces any earlier entry with the
 * same key.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

[System.Serializable]
public abstract class ActionPropBase {
  public string key;
  protected abstract object GetValue();
  
  public void FillTargetDict( Dictionary<string, object> targetDict ){
    targetDict[key] = GetValue();
  }
}

[System.Serializable]
public class GameObjectProp : ActionPropBase {
  public GameObject value;
  protected override object GetValue() { return value; }
}

[System.Serializable]
public class FloatProp : ActionPropBase {
  public float value;
  protected override object GetValue() { return value; }
}

[System.Serializable]
public class BoolProp : ActionPropBase {
  public bool value;
  protected override object GetValue() { return value; }
}

[System.Serializable]
public class Vector3Prop : ActionPropBase {
  public Vector3 value;
  protected override object GetValue() { return value; }
}

[System.Serializable]
public class TransformRefProp : ActionPropBase {
  public Transform target;
  /// <summary>
  /// The tens digit picks the source (0 position, 1 scale, 2 rotation), and the ones digit picks
  /// the whole vector (0) or x, y or z (1 to 3). For example, ROT_Y is 22, which means euler
  /// angles, y component.
  /// </summary>
  public enum Type {
    POS     = 0,
    POS_X   = 1,
    POS_Y   = 2,
    POS_Z   = 3,
    SCALE   = (1 * 10),
    SCALE_X = (1 * 10) + 1,
    SCALE_Y = (1 * 10) + 2,
    SCALE_Z = (1 * 10) + 3,
    ROT   = (2 * 10),
    ROT_X = (2 * 10) + 1,
    ROT_Y = (2 * 10) + 2,
    ROT_Z = (2 * 10) + 3
  }
  public Type type;
  public Vector3 offset;
  public bool isLocal = true;

  protected override object GetValue() {
    if( target == null ) {
      // With no target, even vector types yield 0f.
      return 0.0f;
    }

    var baseValue = GetBaseValue();
    // The offset is added before a component is chosen. For example, POS_X with localPosition
    // (1,2,3) and offset (0.5,0,0) gives 1.5.
    var targetValue = baseValue + offset;

    var restType = (int)type % 10;

    switch( restType ){
      case 1:
        return targetValue.x;
      case 2:
        return targetValue.y;
      case 3:
        return targetValue.z;
      default:
        return targetValue;
    }
  }
  
  private Vector3 GetBaseValue(){
    var t = (int)type;
    if( t >= 20 ){
      // When isLocal is false, world values are used; for scale, that means lossyScale.
      return isLocal ? target.localEulerAngles : target.eulerAngles; 
    }
    else if( t >= 10 ){
      return isLocal ? target.localScale : target.lossyScale;
    }
    else if( t >= 0 ){
      return isLocal ? target.localPosition : target.position;
    }
    return Vector3.zero;
  }
}

[System.Serializable]
public class SubActionProp : ActionPropBase {
  public ActionObject value;
  protected override object GetValue() { return value; }
}

[System.Serializable]
public class ScriptProp : ActionPropBase {
  public UnityEngine.Events.UnityEvent value;
  /// <summary>
  /// Wraps the event's Invoke as a System.Action, which is the type _p_Script casts to. Listeners
  /// run when the sequence reaches that callback.
  /// </summary>
  protected override object GetValue(){ return (System.Action)value.Invoke; }
}
