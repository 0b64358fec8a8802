/*
 * An Image whose default material is defMaterial_ when that is set, and otherwise the standard
 * Image default.
 */
using UnityEngine;
using UnityEngine.UI;

public class EvledorImage : Image {
    Material defMaterial_;
    public override Material defaultMaterial {
        get {
            if(defMaterial_ == null) return base.defaultMaterial;
            return defMaterial_;
        }
    }


    protected override void OnEnable() {
        base.OnEnable();
    }
}
