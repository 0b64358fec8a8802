/*
 * Tints a cloud between two colors as scrolling moves from its parent world into the next one.
 * Initialize stores the parent and next world objects, subscribes to scroll events and computes
 * progress with the same distance formula the background cross-fade uses. Each LateUpdate grays
 * both colors by their world objects' Gray values and lerps between them by that progress, so
 * Awake and Initialize must both run before the first LateUpdate.
 */
using UnityEngine;

[RequireComponent(typeof(ColorMultiplier))]
public class BridgeCloud : MonoBehaviour {
	// Member
	//........................
	ColorMultiplier color_;
	
	int currentWorld_;
	WorldObject2 prevWorldObj_, nextWorldObj_;
	
	WorldScroller scroller_;
	
	float progress_;
	
	// Shortcut
	//........................
	public float transitionRange = 35f;
	public float bufferDistance = 20f;
	
	public Color firstColor = Color.white;
	public Color secondColor = Color.white;
	
	// Event
	//........................
	void Awake() {
		color_ = GetComponent<ColorMultiplier>();
	}

	public void Initialize(WorldObject2 parent) {
		currentWorld_ = parent.World;
		prevWorldObj_ = parent;
		nextWorldObj_ = World3DScene.Instance.GetWorldObject(currentWorld_ + 1);
		
		scroller_ = World3DScene.Instance.Scroller;
		scroller_.OnWorldScroll += UpdateProgress;
		
		UpdateProgress();
	}
	
	private void UpdateProgress() {
		var current = scroller_.CurrentWorldIndex;
		// Any world index other than the cloud's own, earlier or later, pins progress at 1, fully
		// the second color.
		if (current != currentWorld_) {
			progress_ = 1f;
		} else {
			var distance = scroller_.LeftDistanceUntilNext - bufferDistance;
			progress_ = Mathf.Clamp01((transitionRange - distance) / transitionRange);
		}
	}
	
	void LateUpdate() {
		UpdateColor();
	}
	
	void UpdateColor() {
		float prevGray = prevWorldObj_ != null ? prevWorldObj_.Gray : 0f;
		// With no next world, the next gray falls back to the previous one and the second color
		// becomes the first grayed color, so the tint stays constant.
		float nextGray = nextWorldObj_ != null ? nextWorldObj_.Gray : prevGray;
		
		Color firstGrayedColor = firstColor.ToGray(prevGray);
		Color secondGrayedColor = nextWorldObj_ != null ? secondColor.ToGray(nextGray) : firstGrayedColor;
		
		color_.color = Color.Lerp(firstGrayedColor, secondGrayedColor, progress_);
	}
}
