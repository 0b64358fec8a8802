/*
 * A PlatformObject subclass that only adds a public viewCollider reference.
 */
using UnityEngine;

public class BoxObject : PlatformObject {

	public Collider viewCollider;

	public BoxObject() {
	}
}
