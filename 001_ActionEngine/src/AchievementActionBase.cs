/// <summary>
/// Watches one achievement: Check returns how many steps were gained since the state was last
/// counted. The manager sets the item data and state, then calls Initialize once.
/// </summary>
public abstract class AchievementActionBase
{
    public AchievementItemData Data { get; private set; }

    public PlayerAchievementState State { get; private set; }

    public void SetData(AchievementItemData data)
    {
        Data = data;
    }

    public void SetState(PlayerAchievementState state)
    {
        State = state;
    }

    public void Initialize()
    {
        OnInitialize();
    }

    protected virtual void OnInitialize()
    {
    }

    public abstract int Check(object o);
}
