/*
 * Callback type that maps a float progress value p to a float result.
 */
namespace ActionEngine {
	public delegate float EasingFunc(float p);
}
