/// <summary>
/// Builds a function-group action from its data. CreateActionInstance maps the action type to a new
/// instance of the matching class, and _SetProps then hands it the map, the map's
/// FunctionGroupManager and the data before it is returned. Any type outside the seven listed cases
/// gets null from CreateActionInstance.
/// </summary>
public static class FunctionGroupActionCreator
{
    public static FunctionGroupActionBase CreateAction(Map map, FunctionGroupActionData data)
    {
        FunctionGroupActionBase action = CreateActionInstance(data.actionType);
        action._SetProps(map, data);
        return action;
    }

    static FunctionGroupActionBase CreateActionInstance(FunctionGroupActionType actionType)
    {
        switch (actionType)
        {
            case FunctionGroupActionType.SHOW_DOWN: return new FunctionGroupShowDownAction();
            case FunctionGroupActionType.SHOW_UP: return new FunctionGroupShowUpAction();
            case FunctionGroupActionType.SHOW_SPHERE: return new FunctionGroupShowSphereAction();

            case FunctionGroupActionType.HIDE_DOWN: return new FunctionGroupHideDownAction();
            case FunctionGroupActionType.HIDE_UP: return new FunctionGroupHideUpAction();
            case FunctionGroupActionType.HIDE_SPHERE: return new FunctionGroupHideSphereAction();

            case FunctionGroupActionType.MOVE: return new FunctionGroupMoveAction();
        }

        return null;
    }
}
