/// <summary>
/// One state of a StateMachine, made by the machine the first time it is entered and kept for
/// reuse; a state is named by its class name. Subclasses override OnEnter, OnExit and OnUpdate.
/// </summary>
public abstract class StateBehaviour
{
    /// <summary>
    /// The machine that runs this state: its data and the way to move to another state.
    /// </summary>
    public IStateContext Context { get; internal set; }

    /// <summary>
    /// Called when the machine enters this state, with the param given to SetState.
    /// </summary>
    public virtual void OnEnter(object param)
    {
    }

    /// <summary>
    /// Called when the machine leaves this state for another one.
    /// </summary>
    public virtual void OnExit()
    {
    }

    /// <summary>
    /// Called on each ProceedState while the machine stays in this state.
    /// </summary>
    public virtual void OnUpdate()
    {
    }

    /// <summary>
    /// Moves the machine to state T (with no param) at its next ProceedState.
    /// </summary>
    protected void SetState<T>() where T : StateBehaviour
    {
        Context.SetState<T>(null);
    }
}
