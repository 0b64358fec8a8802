/*
 * Callback type invoked with a float deltaTime and returning nothing.
 */
namespace UpdateClock {
	public delegate void UpdateFunc( float deltaTime );
}
