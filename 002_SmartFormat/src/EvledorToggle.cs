using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Toggle whose state lives with its owner: a click runs the toggle action, and the shown state is
/// read back through the state getter. stateObjects[i] is shown for state i.
/// </summary>
public class EvledorToggle : MonoBehaviour, IPointerClickHandler {
	public bool interactable = true;

	[SerializeField] GameObject[] stateObjects = new GameObject[0];

	Func<int> getState_;
	Action onToggle_;



	void OnEnable() {
		Refresh();
	}

	/// <summary>
	/// The state is shown at once and again after every toggle.
	/// </summary>
	public void SetToggleHandler(Func<int> getState, Action onToggle) {
		getState_ = getState;
		onToggle_ = onToggle;
		Refresh();
	}



	public void OnPointerClick(PointerEventData eventData) {
		if (!interactable)
			return;

		if (onToggle_ != null)
			onToggle_();

		Refresh();
	}

	void Refresh() {
		if (getState_ == null)
			return;

		int state = getState_();
		for (int i = 0; i < stateObjects.Length; i++) {
			if (stateObjects[i] != null)
				stateObjects[i].SetActive(i == state);
		}
	}
}
