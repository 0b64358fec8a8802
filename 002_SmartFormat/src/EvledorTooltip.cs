using UnityEngine;

/// <summary>
/// Tooltip shown by activating its object; ShowForSeconds hides it again after that many unscaled
/// seconds.
/// </summary>
public class EvledorTooltip : MonoBehaviour {
	float remaining_ = -1f;



	public void Show() {
		remaining_ = -1f;
		gameObject.SetActive(true);
	}

	/// <summary>
	/// A later Show or ShowForSeconds replaces the timer.
	/// </summary>
	public void ShowForSeconds(float seconds) {
		Show();
		remaining_ = seconds;
	}

	public void Hide() {
		remaining_ = -1f;
		gameObject.SetActive(false);
	}

	public bool IsVisible() {
		return gameObject.activeSelf;
	}



	void Update() {
		if (remaining_ < 0f)
			return;

		remaining_ -= Time.unscaledDeltaTime;
		if (remaining_ <= 0f)
			Hide();
	}
}
