/*
 * A sequence that keeps every stage of the base as a no-op.
 */
using UnityEngine;

public sealed class WorldNullSequence : WorldSequenceBase
{
    public WorldNullSequence()
    {
    }
}
