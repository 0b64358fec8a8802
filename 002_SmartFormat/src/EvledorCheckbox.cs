using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Checkbox that flips Value on click; checkMark is shown while Value is true.
/// </summary>
public class EvledorCheckbox : MonoBehaviour, IPointerClickHandler {
	[SerializeField] GameObject checkMark;

	bool value_;



	public bool Value {
		get { return value_; }
		set {
			value_ = value;
			if (checkMark != null)
				checkMark.SetActive(value_);
		}
	}



	public void OnPointerClick(PointerEventData eventData) {
		Value = !Value;
	}
}
