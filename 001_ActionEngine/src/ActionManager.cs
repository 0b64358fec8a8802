/*
 * Singleton component that parses each assigned JSON asset on Awake and returns the parsed object
 * by asset name.
 */
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;


public class ActionManager : MonoBehaviour
{
    private static ActionManager instance_;
    public static ActionManager instance { get { return instance_; } }
    public TextAsset[] jsonList;

    Dictionary<string, MultiOrderedDictionary> json_dict_;

    private void Awake()
    {
        // Only the first instance registers itself and loads; any later instance keeps no
        // dictionary.
        if(instance_ != null) return;
        instance_ = this;
        ReloadAll();
    }
    
    public void ReloadAll(){
        json_dict_ = new Dictionary<string, MultiOrderedDictionary>();
        foreach( var js in jsonList ){
            // Entries are keyed by asset name, so a later asset with the same name replaces an
            // earlier one.
            json_dict_[js.name] = ActionConverter.loadJSON(js);
        }
    }

    public MultiOrderedDictionary GetJson( string name ){
        return json_dict_[name];
    }
    
    public static MultiOrderedDictionary Get( string name ){
        // Throws for unknown names and needs the instance to have run Awake.
        return instance_.json_dict_[name];
    }
    
}
