/*
 * Copies the followee Graphic's color onto this object's Graphic each LateUpdate, in edit mode as
 * well as play mode, assigning only when the colors differ.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// auto-follow with editor
/// </summary>
[RequireComponent(typeof(Graphic))]
[ExecuteInEditMode]
public class EvledorGraphicColorFollower : MonoBehaviour {

	#region inspector properties
	[SerializeField]
	private Graphic followee;
	#endregion

	#region actual procedure
	private Graphic cGraphic_;
	private Graphic CGraphic {
		get {
			return cGraphic_ ?? (cGraphic_ = GetComponent<Graphic>());
		}
	}
	private void LateUpdate() {
		if(followee.color == CGraphic.color) return;

		CGraphic.color = followee.color;
	}
	#endregion
}
