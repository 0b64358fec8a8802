using System;

/// <summary>
/// Creates the action named by an achievement's data: the name is the action's class name.
/// Unknown names give null.
/// </summary>
public sealed class AchievementActionFactory
{
    public AchievementActionBase CreateAction(string actionName)
    {
        var type = typeof(AchievementActionBase).Assembly.GetType(actionName, false);
        if (type == null || type.IsAbstract || !typeof(AchievementActionBase).IsAssignableFrom(type))
        {
            return null;
        }
        return (AchievementActionBase)Activator.CreateInstance(type);
    }
}
