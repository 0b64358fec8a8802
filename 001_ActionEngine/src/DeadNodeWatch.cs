using System.Collections.Generic;

/// <summary>
/// Watches for the player reaching a dead node of the path data: a position and view from which
/// the phase can no longer be finished. Each dead node reached is logged once per phase map.
/// The object states of the node (Ellie, jails, ice, portals, switches) are read as their start
/// state.
/// </summary>
public sealed class DeadNodeWatch : ICharacterTravelEvent, ICharacterRotationEvent
{
    GameScene gameContext_;
    Map loggedMap_;
    readonly HashSet<MapNodeState> logged_ = new HashSet<MapNodeState>();

    public void Initialize(GameScene gameContext)
    {
        gameContext_ = gameContext;
        gameContext.Listen<ICharacterTravelEvent>(this);
        gameContext.Listen<ICharacterRotationEvent>(this);
    }

    public void OnCharacterTravelFinished()
    {
        Check();
    }

    public void OnCharacterTravelStopped()
    {
        Check();
    }

    public void OnCharacterRotated()
    {
        Check();
    }

    void Check()
    {
        var map = gameContext_.ActiveMap;
        if (map == null || map.PathData == null)
        {
            return;
        }
        if (map != loggedMap_)
        {
            loggedMap_ = map;
            logged_.Clear();
        }
        var node = new MapNodeState
        {
            localViewType = gameContext_.ViewType,
            localWorldPosition = WorldPositionUtil.FromVectorPosition(map.transform.InverseTransformPoint(gameContext_.Character.Position)),
        };
        if (map.PathData.IsDeadNode(node) && logged_.Add(node))
        {
            LogMediator.LogEvent("game", "dead_node", node.ToString(), map.name);
        }
    }
}
