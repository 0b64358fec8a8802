/// <summary>
/// Exposes shared Data and switches to a StateBehaviour subtype, passing param.
/// </summary>
public interface IStateContext {
    object Data { get; }
    void SetState<T>(object param) where T : StateBehaviour;
}
