/// <summary>
/// Empty class that declares no members or behavior.
/// </summary>
class UnusedMarker {
}
