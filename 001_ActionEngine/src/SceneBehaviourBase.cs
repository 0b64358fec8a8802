using UnityEngine;

/// <summary>
/// The root script of a scene. SceneLoader finds it after a load; a lazy-finishable scene keeps
/// the loading screen up until it calls SceneLoader.NotifySceneLoaded.
/// </summary>
public abstract class SceneBehaviourBase : MonoBehaviour
{
    public virtual bool IsLazyFinishable()
    {
        return false;
    }
}
