/*
 * Base for world map sequences. Prepare stores the scene before calling OnPrepare, so overrides
 * can use Scene there. All three stages do nothing by default.
 */
using UnityEngine;
using System.Collections;

public abstract class WorldSequenceBase
{
    public World3DScene Scene { get; private set; }

    protected WorldSequenceBase ()
    {
    }

    public void Prepare(World3DScene scene)
    {
        this.Scene = scene;
        OnPrepare();
    }

    public virtual void OnPrepare()
    {
    }

    public virtual IEnumerator PlaySequence()
    {
        yield break;
    }

    public virtual IEnumerator InvokeUICommand()
    {
        yield break;
    }

}
