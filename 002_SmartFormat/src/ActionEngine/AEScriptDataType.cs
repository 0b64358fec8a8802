/*
 * Lists value kinds, each matching one typed getter on IAEScriptContext.
 */
namespace ActionEngine {
	public enum AEScriptDataType {
		Float,
		Int,
		Bool,
		String,
		Vector2,
		Vector3,
		Transform,
		GameObject,
		AEScript
	}
}
