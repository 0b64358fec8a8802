/*
 * Base for platform mesh modifiers. Setup, Finish and Destroy are optional hooks with empty
 * bodies, while each subclass must implement IsModifiable and ModifyMesh.
 */
using System.Collections.Generic;

public abstract class PlatformModifierBase
{
    public virtual void Setup(List<PlatformObject> allObjects, List<PlatformObject> paintableObjects, PlatformPainterOptions options)
    {
    }

    public virtual void Finish()
    {
    }

    public virtual void Destroy()
    {
    }

    public abstract bool IsModifiable(PlatformObject obj, PlatformBrush brush, PlatformModification modification);

    public abstract void ModifyMesh(PlatformObject obj, PlatformBrush brush, PlatformModification modification);
}
