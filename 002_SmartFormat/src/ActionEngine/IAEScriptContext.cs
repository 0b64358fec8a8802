/*
 * Declares keyed, typed lookups for script values, with one getter for each AEScriptDataType
 * member and script values returned as AEScriptRunner.
 */
using UnityEngine;

namespace ActionEngine {
	public interface IAEScriptContext {
		/// <summary>
		/// Every defValue is optional, and when omitted it is zero, false, null or the vector's
		/// default.
		/// </summary>
		float GetFloat(string key, float defValue = 0);
		int GetInt(string key, int defValue = 0);
		bool GetBool(string key, bool defValue = false);
		string GetString(string key, string defValue = null);
		Vector2 GetVector2(string key, Vector2 defValue = default(Vector2));
		Vector3 GetVector3(string key, Vector3 defValue = default(Vector3));
		Transform GetTransform(string key, Transform defValue = null);
		GameObject GetGameObject(string key, GameObject defValue = null);
		AEScriptRunner GetAEScript(string key, AEScriptRunner defValue = null);
	}
}
