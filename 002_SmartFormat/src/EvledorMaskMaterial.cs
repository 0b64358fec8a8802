/*
 * While enabled, gives a MeshRenderer a material that writes (1 << stencilValue) - 1 into the
 * stencil buffer wherever it draws, without writing any colour. Disabling clears the renderer's
 * material and releases the shared stencil material.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;

/// <summary>
/// 스텐실값을 채우기위한 재질을 Renderer에 입혀주는것이다.
/// </summary>
[RequireComponent (typeof(MeshRenderer))]
public class EvledorMaskMaterial : MonoBehaviour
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
		ApplyMaterial ();
	}

	void OnDisable()
	{
		RemoveMaterial ();
	}

	private void ApplyMaterial()
	{
		// Apply new Material
		if (maskMaterial_ != null) {
			// Releasing the previous material first keeps StencilMaterial's reference counts from
			// piling up across enables.
			StencilMaterial.Remove (maskMaterial_);
		}

		// stencilValue 1 gives reference and write mask 1, and stencilValue 3 gives 7.
		maskMaterial_ = StencilMaterial.Add (
			material, 
			(1 << stencilValue) - 1, 
			StencilOp.Replace, 
			CompareFunction.Always, 
			0, 
			0, 
			(1 <<  stencilValue) - 1
		);

		Renderer.sharedMaterial = maskMaterial_;
	}

	private void RemoveMaterial()
	{
		if (maskMaterial_ == null) {
			return;
		}

		Renderer.sharedMaterial = null;
		StencilMaterial.Remove (maskMaterial_);
		maskMaterial_ = null;
	}
}
