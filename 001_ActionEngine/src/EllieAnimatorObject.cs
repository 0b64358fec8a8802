/*
 * Tracks the latest activated instance in Current; deactivation clears Current only if it still
 * points at this instance.
 */
using UnityEngine;

public class EllieAnimatorObject : FunctionalObject {

    public GameObject zzz;

    public static EllieAnimatorObject Current { get; private set; }

    protected override void OnMapActivated() {
        base.OnMapActivated();
        Current = this;
    }

    protected override void OnMapDeactivated() {
        base.OnMapDeactivated();
        if (Current == this) Current = null;
    }

}
