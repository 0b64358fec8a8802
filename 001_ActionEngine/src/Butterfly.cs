/*
 * Drives a butterfly that wanders around its local origin. Awake scatters and scales it, and
 * SetResourceType swaps the mesh, dust material and halo between the blue and gold looks. In both
 * states Update picks a random acceleration every change_acc_interval_ seconds, pushes it back
 * toward the centre outside the boundary_ box, and integrates it into a speed-capped velocity that
 * moves localPosition. NORMAL turns the pivot along the velocity with limited pitch; MOVING faces
 * the pivot along the world displacement since the last frame.
 */
using UnityEngine;

public class Butterfly : MonoBehaviour {
	public enum ResourceType { BLUE, GOLD }
	public enum State { MOVING, NORMAL }

	[System.Serializable]
	public class ButterflyResource {
		public Mesh mesh;
		public Material effectMaterial;
	}

	[SerializeField] private Transform pivot;
	[SerializeField] private Transform scalePivot;
	[SerializeField] private SkinnedMeshRenderer meshRenderer;
	[SerializeField] private ParticleSystemRenderer dustRenderer;

	[SerializeField] private GameObject blueHaloObj;
	[SerializeField] private GameObject yellowHaloObj;

	[SerializeField] private ButterflyResource blueResource;
	[SerializeField] private ButterflyResource goldResource;

	private float		old_time_;
	private Vector3 	old_pos_;

	private Vector3		vel_							= Vector3.zero;
	private Vector3		acc_							= Vector3.zero;
	private float		max_vel_						= 0.5f;
	private float		max_acc_						= 0.5f;
	private float		max_rot_						= 45.0f;
	private float		min_scl_						= 0.8f;
	private float		max_scl_						= 1.2f;

	private float		min_tsc_						= 0.6f;
	private float		max_tsc_						= 1.0f;

	private float		change_acc_interval_			= 0.5f;

	private float		boundary_						= 0.2f;

	private State state_ = State.NORMAL;


	//----------------------------	life cycle	----------------------------//

	private void Awake() {
		// Start anywhere in a 2×2×2 cube around the parent; _applyAccBoundary later steers it back
		// within ±boundary_.
		transform.localPosition = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));

		float rand_scale = Random.Range(min_scl_, max_scl_);

		// With a scalePivot, the random factor multiplies its existing scale; otherwise the
		// pivot's scale is replaced outright.
		if (scalePivot != null) {
			scalePivot.localScale = scalePivot.localScale*rand_scale;
		}
		else {
			pivot.localScale = Vector3.one*rand_scale;
		}
	}

	public void SetResourceType(ResourceType resType) {
		if (resType == ResourceType.BLUE) {
			meshRenderer.sharedMesh = blueResource.mesh;
			dustRenderer.sharedMaterial = blueResource.effectMaterial;
			blueHaloObj.SetActive(true);
			yellowHaloObj.SetActive(false);
		}
		else if (resType == ResourceType.GOLD) {
			meshRenderer.sharedMesh = goldResource.mesh;
			dustRenderer.sharedMaterial = goldResource.effectMaterial;
			blueHaloObj.SetActive(false);
			yellowHaloObj.SetActive(true);
		}
	}

	public State state {
		get {
			return state_;
		}
		set {
			// Recording the position on entering MOVING gives update_moving a baseline, so its
			// first frame measures only movement since the switch.
			if (value == State.MOVING) {
				old_pos_ = transform.position;
			}
			state_ = value;
		}
	}

	private void Update() {
		switch (state_) {
		case State.MOVING:
			update_moving();
			break;

		case State.NORMAL:
			update_normal();
			break;
		}
	}

	private void update_moving() {
		// With no displacement since the last frame there is no direction to face, so the whole
		// frame is skipped.
		if (transform.position == old_pos_) {
			return;
		}

		var diff = transform.position - old_pos_;
		var dir = diff.normalized;
		pivot.forward = diff;

		if (Time.time - old_time_ > change_acc_interval_) {
			acc_.Set(Random.Range(-max_acc_, max_acc_)*Vector3.Dot(dir, Vector3.up),
						Random.Range(-max_acc_, max_acc_)*Vector3.Dot(dir, Vector3.left),
						Random.Range(-max_acc_, max_acc_)*Vector3.Dot(dir, Vector3.up));

			old_time_ = Time.time;
		}

		_applyAccBoundary(ref acc_);

		vel_ = vel_+acc_*Time.deltaTime;
		// Capping on squared length avoids a square root; e.g. a velocity of length 0.6 is
		// rescaled to length 0.5.
		if (vel_.sqrMagnitude > max_vel_*max_vel_) {
			vel_ = vel_.normalized*max_vel_;
		}

		transform.localPosition += vel_*Time.deltaTime*1.5f;

		old_pos_ = transform.position;
	}

	private void update_normal() {
		if (Time.time - old_time_ > change_acc_interval_) {
			acc_.Set(Random.Range(-max_acc_, max_acc_), Random.Range(-max_acc_, max_acc_), Random.Range(-max_acc_, max_acc_));
			old_time_ = Time.time;
		}

		_applyAccBoundary(ref acc_);

		vel_ = vel_+acc_*Time.deltaTime;
		if (vel_.sqrMagnitude > max_vel_*max_vel_) {
			vel_ = vel_.normalized*max_vel_;
		}

		transform.localPosition += vel_ * Time.deltaTime;

		if (vel_.sqrMagnitude <= 0.0f) {
			return;
		}

		Vector3 new_dir = vel_.normalized;

		// The elevation is clamped by rebuilding y from the horizontal length cos(asin). For
		// example, y = -0.8 gives about -53° with horizontal length 0.6, so the new y is
		// tan(-30°)·0.6 ≈ -0.35, an elevation of exactly -30°. LookRotation does not need the
		// result renormalised.
		float asin = Mathf.Asin(new_dir.y);

		float MIN = -0.5235988f;	// -30
		float MAX = 0.7853982f;	// 45

		if (asin < MIN) {
			new_dir.y = Mathf.Tan(MIN)*Mathf.Cos(asin);
		}
		else if (asin > MAX) {
			new_dir.y = Mathf.Tan(MAX)*Mathf.Cos(asin);
		}

		pivot.localRotation = Quaternion.LookRotation(new_dir);
	}

	private void _applyAccBoundary(ref Vector3 acc) {
		var localPos = transform.localPosition;

		// Outside the box on an axis, that axis's acceleration is overwritten with full strength
		// toward the centre, and the change stays in acc_ until the next random pick.
		if (localPos.x < -boundary_) {
			acc.x = max_acc_;
		}
		else if (localPos.x > boundary_) {
			acc.x = -max_acc_;
		}

		if (localPos.y < -boundary_) {
			acc.y = max_acc_;
		}
		else if (localPos.y > boundary_) {
			acc.y = -max_acc_;
		}

		if (localPos.z < -boundary_) {
			acc.z = max_acc_;
		}
		else if (localPos.z > boundary_) {
			acc.z = -max_acc_;
		}
	}

	public void Show() {
		gameObject.SetActive(true);
	}

	public void Hide() {
		gameObject.SetActive(false);
	}
}
