using System.Collections;

/// <summary>
/// A scene root that reads the payload SceneLoader was given for this scene.
/// </summary>
public abstract class SceneBehaviour<T> : SceneBehaviourBase where T : class
{
    /// <summary>
    /// Null when the scene was loaded without a payload, or with one of another type.
    /// </summary>
    protected T ScenePayload
    {
        get { return SceneLoader.CurrentPayload as T; }
    }

    protected virtual void Awake()
    {
    }

    protected virtual IEnumerator Start()
    {
        yield break;
    }
}
