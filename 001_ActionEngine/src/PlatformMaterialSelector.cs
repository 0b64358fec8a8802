/*
 * Swaps the renderer's shared material between a default and a billboard material. When no
 * billboard material is set, it falls back to the default.
 */
using UnityEngine;

public class PlatformMaterialSelector : MonoBehaviour
{
	public Material defaultMaterial;

	public Material billboardMaterial;

	public void UseDefaultMaterial()
	{
		GetComponent<Renderer>().sharedMaterial = defaultMaterial;
	}

	public void UseBillboardMaterial()
	{
		if (billboardMaterial == null) {
			UseDefaultMaterial();
		}
		else {
			GetComponent<Renderer>().sharedMaterial = billboardMaterial;
		}
	}
}
