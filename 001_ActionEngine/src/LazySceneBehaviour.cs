/// <summary>
/// A scene root that finishes loading by itself: the loading screen stays until it calls
/// MarkAsSceneLoaded.
/// </summary>
public abstract class LazySceneBehaviour<T> : SceneBehaviour<T> where T : class
{
    public override bool IsLazyFinishable()
    {
        return true;
    }

    protected void MarkAsSceneLoaded()
    {
        SceneLoader.NotifySceneLoaded();
    }
}
