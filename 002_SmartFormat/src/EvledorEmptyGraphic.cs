/*
 * A UI Graphic whose geometry overrides do nothing, so it builds no mesh.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public sealed class EvledorEmptyGraphic : Graphic {
	protected override void UpdateGeometry() {
	}
	protected override void OnFillVBO(List<UIVertex> vbo) {
	}
}
