using System;

public class TriggerObject : ActionFlatObject
{
    /// <summary>
    /// Listeners fire on the next character contact and are then cleared all at once.
    /// </summary>
    Action onceListeners_;

    /// <summary>
    /// 트리거가 한번 호출될 때 호출됩니다.
    /// 한번 호출되면 삭제됩니다.
    /// </summary>
    public void ListenOnce(Action listener)
    {
        // Removing first keeps a listener from being registered twice.
        onceListeners_ -= listener;
        onceListeners_ += listener;
    }

    protected override void OnInit()
    {
        base.OnInit();
        block.onCollideWithActor = OnCollideWithActor;
    }

    /// <summary>
    /// 액터가 블럭위에 올라와있다. 캐릭터의 경우 블럭을 컨트롤하며 현재 트리거에 올라서있다.
    /// </summary>
    bool OnCollideWithActor(ActorMovement actor)
    {
        var character = actor.GetComponent<Character>();
        if (character == null)
            return false;

        // The list is cleared even if a listener throws only when the call returns, so listeners
        // added during the call are dropped too.
        if(onceListeners_ != null)
        {
            onceListeners_();
        }
        onceListeners_ = null;
        // Any character contact counts as handled, even with no listeners.
        return true;
    }
}
