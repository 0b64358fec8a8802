/*
 * While enabled, gives a MeshRenderer a material that draws only where the stencil buffer matches
 * (1 << stencilValue) - 1, leaving the buffer unchanged. Areas written by EvledorMaskMaterial with
 * the same value pass this test. Disabling clears the renderer's material and releases the shared
 * one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;

/// <summary>
/// 스텐실의 값을 비교하여 색칠을 조절하는 재질을 Renderer에 적용해주는 클레스이다.
/// </summary>
[RequireComponent (typeof(MeshRenderer))]
public class EvledorMaskableMaterial : MonoBehaviour
{
	public Material material;
	public int stencilValue = 1;

	private MeshRenderer renderer_;
	public MeshRenderer Renderer {
		get {
			return renderer_ ?? (renderer_ = GetComponent<MeshRenderer>());
		}
	}

	private Material maskMaterial_;

	void OnEnable ()
	{
		ApplyMaskMaterial ();
	}

	void OnDisable()
	{
		RemoveMaskMaterial ();
	}

	private void ApplyMaskMaterial()
	{
		// Apply new Material
		if (maskMaterial_ != null) {
			StencilMaterial.Remove (maskMaterial_);
		}

		// The read mask equals the reference and the write mask is 0. With stencilValue 2, only
		// pixels whose low two bits are both set pass, and nothing is written.
		maskMaterial_ = StencilMaterial.Add (
			material, 
			(1 << stencilValue) - 1, 
			StencilOp.Keep, 
			CompareFunction.Equal, 
			ColorWriteMask.All, 
			(1 <<  stencilValue) - 1,
			0 
		);

		Renderer.sharedMaterial = maskMaterial_;
	}

	private void RemoveMaskMaterial()
	{
		if (maskMaterial_ == null) {
			return;
		}

		Renderer.sharedMaterial = null;
		StencilMaterial.Remove (maskMaterial_);
		maskMaterial_ = null;
	}
}
