/// <summary>
/// Callback type that receives one object and returns nothing.
/// </summary>
public delegate void PoolHandler(object o);
