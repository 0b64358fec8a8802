/*
 * When culled for a view, this decides again whether the block's collider is active. It stays off
 * if anything lies on the negative Z side, or if an x-colliding collider lies on the positive Z
 * side.
 */
using UnityEngine;

public class ActionFlatObject : FlatObject {

	[SerializeField]protected MapObjectBlock block;

	public ActionFlatObject() {
	}

	protected override void OnObjectCulled(ViewType viewType) {
		base.OnObjectCulled(viewType);
		block.colliderActive = false;

		var negativeZCollisionType = Parent.CastNegativeZCollision(viewType, worldPosition).collisionType;
		if (negativeZCollisionType != MapCollisionType.NO_COLLISION) {
			return;
		}

		var positiveZCollision = Parent.CastPositiveZCollision(viewType, worldPosition);
		if (positiveZCollision.collisionType == MapCollisionType.FOUND_COLLISION &&
			positiveZCollision.collider.xCollision) {
			return;
		}

		block.colliderActive = true;
	}
}
