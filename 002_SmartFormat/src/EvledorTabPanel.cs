using UnityEngine;

/// <summary>
/// Shows one page of pages at a time; the button of the same index opens its page.
/// </summary>
public class EvledorTabPanel : MonoBehaviour {
	[SerializeField] GameObject[] pages = new GameObject[0];
	[SerializeField] EvledorButton[] tabButtons = new EvledorButton[0];

	int activeTab_ = -1;



	void Awake() {
		for (int i = 0; i < tabButtons.Length; i++) {
			int index = i;
			if (tabButtons[i] != null)
				tabButtons[i].SetClickHandler(() => SetActiveTab(index));
		}
	}

	/// <summary>
	/// Pages outside the range are all hidden; the active tab's button is not interactable.
	/// </summary>
	public void SetActiveTab(int index) {
		activeTab_ = index;

		for (int i = 0; i < pages.Length; i++) {
			if (pages[i] != null)
				pages[i].SetActive(i == activeTab_);
		}

		for (int i = 0; i < tabButtons.Length; i++) {
			if (tabButtons[i] != null)
				tabButtons[i].SetInteractable(i != activeTab_);
		}
	}
}
