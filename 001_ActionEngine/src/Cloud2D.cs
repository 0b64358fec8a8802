/*
 * Swaps a cloud mesh's material between a near and a far variant depending on its squared distance
 * from the main camera, checked when the renderer is about to draw. The camera position is read
 * once per frame into static fields shared by all clouds, and the material is changed only when
 * the near/far state flips.
 */
using UnityEngine;

public sealed class Cloud2D : MonoBehaviour
{
	public float __debug__dist;

	
	[SerializeField] Material frontMaterial;
	Material farMaterial_;
	Material nearMaterial_;


	MeshRenderer renderer_;
	Vector3 position_;


	Transform camTr_;
	static Vector3 lastCamPosition_ = Vector3.zero;

	bool isNear_;

	static int lastRenderFrame_ = 0;
	
	void Awake()
	{
		renderer_ = GetComponent<MeshRenderer>();
		if (renderer_ == null) {
			return;
		}

		nearMaterial_ = frontMaterial;
		farMaterial_ = renderer_.sharedMaterial;

		var w = GetComponentInParent<WorldObject2>();
		if (w != null) {
			nearMaterial_ = w.GetReplacedMaterial(frontMaterial);
			farMaterial_ = w.GetReplacedMaterial(farMaterial_);
		}

		// Position is cached once, so a cloud that moves later still uses its starting point.
		position_ = transform.position;
	}

	void OnWillRenderObject()
	{
		var camPos = lastCamPosition_;

		int frameCount = Time.frameCount;
		if (camTr_ == null) {
			camTr_ = World3DScene.Instance.MainCamera.transform;
		}
		
		// The first cloud drawn in a frame reads the camera; the rest reuse the static copy.
		if (lastRenderFrame_ != frameCount) {
			camPos = camTr_.position;
			lastRenderFrame_ = frameCount;
			lastCamPosition_ = camPos;
		}

		float sqrDist = (position_ - camPos).sqrMagnitude;

		float magicDist = sqrDist;
		__debug__dist = magicDist;
		// 2800 is compared with the squared distance, so the switch happens at about 52.9 units.
		bool isNear = magicDist <= 2800;

		if (isNear != this.isNear_) {
			renderer_.sharedMaterial = isNear ? nearMaterial_ : farMaterial_;
			this.isNear_ = isNear;
		}
	}
}
