/*
 * Holds editor settings for grouping map meshes: a save folder, a stage transform, a dividing
 * position, base materials and a name prefix; it has no behavior of its own.
 */
using UnityEngine;

public sealed class MapMeshGroup : MonoBehaviour
{
	[Header("Serialization")]
	public Object saveFolder;

	[Header("Grouping")]
	public Transform stage;
	public float dividePosition = 0;	// これより下にあるオブジェクトを振り分け対象に
	public Material[] baseMaterials;
	public string prefix = "w1_";
}
