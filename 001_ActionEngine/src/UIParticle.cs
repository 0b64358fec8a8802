using UnityEngine;

/// <summary>
/// Plays pooled particle effects at positions given in view coordinates.
/// </summary>
public static class UIParticle
{
    /// <summary>
    /// Plays the pooled particle system particleName where viewPos (in viewType's view) lies in
    /// the world.
    /// </summary>
    public static void PlayParticleOnScreen(string particleName, ViewType viewType, Vector3 viewPos)
    {
        var worldPos = WorldPositionUtil.GetWorldPos(viewPos, viewType);
        ObjectPoolParticleUtility.PlayParticleSystem(particleName, worldPos);
    }
}
