/*
 * Registers two action-script commands that spawn pooled particle effects from a DOTween sequence.
 * Each handler reads its parameters when the action is built and appends a callback, so the effect
 * only spawns when playback reaches that point of the sequence.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using TinyJSON;

public static class ParticleActionExtension {
  public static void Register() {
    ActionConverter.RegisterExtensionFunc ("PlayParticle", PlayParticle);
    ActionConverter.RegisterExtensionFunc ("MakeDust", MakeDust);
  }

  //「PlayParticle」type = extensionFunction action
  //  Add a "nam" attribute 
  // 
  //「MakeDust」type = extensionFunction action
  //  Add a vector3 value

  private static void PlayParticle (Sequence seq, ActionProps props, object obj) {
    MultiOrderedDictionary dict = (MultiOrderedDictionary)obj;
    GameObject game_obj = props.GetTargetGameObject(dict);
    // nam is the effect name. pos and rot accept either a three-element list or a ready Vector3 or
    // Quaternion. loc attaches the spawned effect to the target object.
    string name = props.GetString(props.GetProperty(dict, "nam", string.Empty));
    object pos = props.GetProperty (dict, "pos", new List<object> {0, 0, 0});
    object rot = props.GetProperty (dict, "rot", new List<object> {0, 0, 0});
    bool isLocal = (bool)props.GetProperty(dict, "loc", false);
    Vector3 v3_pos = Vector3.zero;
    // Any other pos type leaves the position at zero; rot likewise falls back to identity.
    if (pos is List<object>) {
      v3_pos = new Vector3 (props.GetFloat(((List<object>)pos)[0]), 
                            props.GetFloat(((List<object>)pos)[1]), 
                            props.GetFloat(((List<object>)pos)[2]));
    } else if (pos is Vector3) {
      v3_pos = (Vector3)pos;
    }
    Quaternion q_rot = Quaternion.identity;
    if (rot is List<object>) {
      q_rot = Quaternion.Euler (new Vector3 (
                           props.GetFloat (((List<object>)rot) [0]),
                           props.GetFloat (((List<object>)rot) [1]),
                           props.GetFloat (((List<object>)rot) [2])));
    } else if(rot is Quaternion) {
      q_rot = (Quaternion)rot;
    }

    GameObject parent = isLocal ? game_obj : null;

    seq.AppendCallback (delegate {
            ParticleSystem par = ObjectPoolParticleUtility.PlayParticleSystem(name, v3_pos, q_rot).GetComponent<ParticleSystem>();
      // Parenting makes the effect follow the target. Passing false keeps its local position and
      // rotation values rather than its world placement.
      if (parent != null) {
        par.transform.SetParent (game_obj.transform, false);
      }
    });
  }

  private static void MakeDust (Sequence seq, ActionProps props, object obj) {
    // MakeDust takes a bare vector rather than a dictionary and plays the Dust effect with no
    // rotation.
    Vector3 pos = props.GetVector3 (obj);
    seq.AppendCallback (delegate {
      ObjectPoolParticleUtility.PlayParticleSystem("Dust", pos, Quaternion.identity);
    });
  }
}
