/*
 * Asset describing a mascot: separate models for puzzle and popup display, a popup mesh, three
 * animator controllers, and a position, rotation and scale.
 */
using UnityEngine;


public class MascotResource : ScriptableObject {
	/// <summary>
	/// The id is simply the asset's name, so renaming the asset changes its id.
	/// </summary>
	public new string id { get { return name; } }

	// 퍼즐 상에서 표시될 때 사용
	public GameObject gameModel;

	// 팝업창 상에서 표시될 때 사용
	public GameObject popupModel;

	// 팝업창 상에서의 메시
	public Mesh displayMesh;

	public RuntimeAnimatorController clearAnimController;
	public RuntimeAnimatorController failAnimController;
	public RuntimeAnimatorController startAnimController;

	public Vector3 position = Vector3.zero;
	public Vector3 rotation = Vector3.zero;
	public Vector3 scale = Vector3.one;
}
