/*
 * Generates a parallax cloud layer in play mode. Awake removes existing children and spawns one
 * cloud per cell of a cols × rows grid over box, each placed at a random point inside its cell. A
 * cloud's height sets its depth, alpha and scale. Update drifts each cloud along x at a speed tied
 * to its height, and a cloud that passes the right edge wraps to the left edge. Both methods
 * return early in edit mode.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Backpack;

[ExecuteInEditMode]
public class WorldSkyClouds : TestBehaviour {
	public GameObject cloudPrefab;
	public Sprite[] cloudSprs;
	public Rect box;
  public float minAlpha = 0.3f;

  public float baseScale = 0.5f;
	public float layerDistance = 25;
  public float cloudSpeed = 2;
	public int cols = 5, rows = 4;

	List<Rect> gizmoRects_ = new List<Rect>();

	//===========================================================
	void Awake() {
		if(!Application.isPlaying) {
			return;
		}

		ClearClouds();
		MakeClouds();
	}

	//-----------------------------------------------------------
	void ClearClouds() {
		for(int i = 0, iend = transform.childCount; i < iend; i++) {
			// Child 0 is always removed, because each destroy shifts the remaining children down;
			// the count is read once before the loop.
			DestroyImmediate(transform.GetChild(0).gameObject);
		}
	}

	//-----------------------------------------------------------
	void MakeClouds() {
    gizmoRects_.Clear();

		// For example, a 100 × 40 box with 5 columns and 4 rows gives 20 × 10 cells.
		Vector2 cellSize = new Vector2(box.width / cols, box.height / rows);
		for(int y = 0; y < rows; y++) {
			for(int x = 0; x < cols; x++) {
				float x0 = box.xMin + x * cellSize.x;
				float x1 = x0 + cellSize.x;

				float y0 = box.yMin + y * cellSize.y;
				float y1 = y0 + cellSize.y;

				float cloudX = UnityEngine.Random.Range(x0, x1);
				float cloudY = UnityEngine.Random.Range(y0, y1);
        // Lower clouds sit farther back, e.g. yMax 40, y 30 and layerDistance 25 give z 250.
        float cloudZ = (box.yMax - cloudY) * layerDistance;
        // Relative height plus up to ±0.2 jitter, clamped to 0–1 and then raised to at least
        // minAlpha. It sets both alpha and scale, e.g. 0.75 with baseScale 0.5 gives scale 1.25.
        float colorRatio = Mathf.Clamp01((cloudY - box.yMin) / box.height + UnityEngine.Random.Range(-0.2f, 0.2f));
        colorRatio = Mathf.Max(colorRatio, this.minAlpha);
				float cloudScale = colorRatio + baseScale;
				GameObject cloudGo = (GameObject)Instantiate(cloudPrefab);
				cloudGo.transform.SetParent(transform);
				cloudGo.transform.localPosition = new Vector3(cloudX, cloudY, cloudZ);
				cloudGo.transform.localRotation = Quaternion.identity;
				cloudGo.transform.localScale = new Vector3(cloudScale, cloudScale, cloudScale);

				// The integer Range excludes the upper bound, so any sprite can be chosen; the
				// prefab must carry a SpriteRenderer and a ColorMultiplier.
				int cloudSprIdx = UnityEngine.Random.Range(0, cloudSprs.Length);
				SpriteRenderer sr = cloudGo.GetComponent<SpriteRenderer>();
				sr.sprite = cloudSprs[cloudSprIdx];

				ColorMultiplier colorMul = cloudGo.GetComponent<ColorMultiplier>();
        colorMul.color = new Color(1, 1, 1, colorRatio);

				gizmoRects_.Add(new Rect(x0, y0, cellSize.x, cellSize.y));
			}
		}
	}

	//-----------------------------------------------------------
	void Update() {
		if(!Application.isPlaying) {
			return;
		}

		for(int i = 0, iend = transform.childCount; i < iend; i++) {
			Transform child = transform.GetChild(i);
			// The speed factor is local y divided by box height, so higher clouds move faster.
			float z = child.localPosition.y / box.height;
			Vector3 pos = child.localPosition;
			pos.x += Time.smoothDeltaTime * z * cloudSpeed;
			// A cloud past xMax jumps straight back to xMin.
			if(pos.x > box.xMax) {
				pos.x = box.xMin;
			}
			child.localPosition = pos;
		}
	}
}
