/*
 * Turns sound and music commands in action scripts into sequence callbacks for the sound and BGM
 * players. Named sound sources are kept in a static dictionary, so a later StopSound can stop a
 * sound that PlaySound started under the same src name. The commands accept either a bare string
 * or a dictionary of attributes, and the string form uses fixed defaults.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;


public static class SoundActionExtension {

  /// <summary>
  /// Maps src names to sources and is shared by all sequences. A name reused before stopping
  /// replaces the older entry.
  /// </summary>
  private static Dictionary<string, ISoundSource> source_dict_ = new Dictionary<string, ISoundSource>();

  public static void Register() {
    ActionConverter.RegisterExtensionFunc ("PlaySound", PlaySound);
    ActionConverter.RegisterExtensionFunc ("StopSound", StopSound);
    ActionConverter.RegisterExtensionFunc ("PlayBGM", PlayBGM);
    ActionConverter.RegisterExtensionFunc ("StopBGM", StopBGM);
  }

  /// <summary>
  /// Clears the dictionary only when no stored source is playing. The first playing source ends the
  /// method before anything is removed, so entries for finished sounds stay until all are quiet.
  /// </summary>
  private static void _CheckAndEmptySourceDict() {
    List<string> removedKeys = new List<string>();
    foreach(var pair in source_dict_) {
      if (pair.Value.IsPlaying) return;
      removedKeys.Add(pair.Key);
    }

    foreach(var key in removedKeys) {
      source_dict_.Remove(key);
    }
  }

  //「PlaySound」type = extensionFunction action
  //  Add a "nam" attribute(effect name, optional) ex: "hitsound"
  //  Add a "vol" attribute(volume, optional, ex: 0.7)
  //  Add a "pit" attribute(pitch, optional, ex: 1.2)
  //  Add a "lop" attribute(loop, optional)
  //  Add a "src" attribute(play source name, optional)
  // 
  //「StopSound」type = extensionFunction action
  //  Add a string value(play source name)
  private static void PlaySound (Sequence seq, ActionProps props, object obj) {
    // A non-null string means the short form, which plays that name through the player and ignores
    // all attributes.
    var name_short = props.GetString(obj);
    if (name_short != null) {
        seq.AppendCallback (delegate {
                SoundPlayer.Play(name_short);
        });
        return;
    }
    MultiOrderedDictionary dict = (MultiOrderedDictionary)obj;
    string name = props.GetString(props.GetProperty(dict, "nam", string.Empty));
    float volume = props.GetFloat(props.GetProperty(dict, "vol", -1.0f));
    float pitch = props.GetFloat(props.GetProperty(dict, "pit", 1.0f));
    bool loop = (bool)props.GetProperty(dict, "lop", false);
    string src_name = props.GetString(props.GetProperty(dict, "src", string.Empty));
    
    seq.AppendCallback (delegate {
      ISoundSource source = SoundPlayer.PlayAndGetSource(name, volume, pitch, loop);
      // Sources started without a src name are not stored and can't be reached by StopSound.
      if (src_name != string.Empty) {
        source_dict_[src_name] = source;
      }
      // The cleanup runs after storing, so a newly stored source that is still playing keeps the
      // whole dictionary intact.
      _CheckAndEmptySourceDict();
    });
  }

  private static void StopSound (Sequence seq, ActionProps props, object obj) {
    var src_name = props.GetString(obj);
    // Only the string form is handled; a dictionary appends nothing. An unknown or already cleared
    // name is ignored at playback.
    if (src_name != null) {
      seq.AppendCallback (delegate {
        if (!source_dict_.ContainsKey(src_name)) return;
        ISoundSource source = source_dict_[src_name];
        source.Stop();
        source_dict_.Remove(src_name);
      });
    }
  }

  //「PlayBGM」type = extensionFunction action
  //  Add a "nam" attribute(bgm name(clip name), optional)
  //  Add a "vol" attribute(volume, optional, ex: 0.7)
  //  Add a "lop" attribute(loop, optional)
  private static void PlayBGM (Sequence seq, ActionProps props, object obj) {
    var name_short = props.GetString(obj);
    if (name_short != null) {
      // resume
      if (name_short == string.Empty) {
        seq.AppendCallback (delegate {
                BGMPlayer.instance.Play();
        });
      } else {
        seq.AppendCallback (delegate {
                BGMPlayer.instance.Play(name_short, -1, true);
        });
      }
      return;
    }

    MultiOrderedDictionary dict = (MultiOrderedDictionary)obj;
    string name = props.GetString(props.GetProperty(dict, "nam", string.Empty));
    float volume = props.GetFloat(props.GetProperty(dict, "vol", -1.0f));
    bool loop = (bool)props.GetProperty(dict, "lop", false);

    seq.AppendCallback (delegate {
      if (name == string.Empty) {
        BGMPlayer.instance.Play();
      } else {
        BGMPlayer.instance.Play(name, volume, loop);
      }
    });
  }

  private static void StopBGM (Sequence seq, ActionProps props, object obj) {
    seq.AppendCallback (delegate {
      BGMPlayer.instance.Stop();
    });
  }
}
