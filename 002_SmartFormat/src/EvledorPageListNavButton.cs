/*
 * Drives an EvledorPageList from a button. Clicks call NextPage or PrevPage, and each page change
 * updates whether the button can be pressed.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof(EvledorButton))]
public class EvledorPageListNavButton : MonoBehaviour
{
	[SerializeField]
	private EvledorPageList pageList;

	[SerializeField]
	private NavigationType navigationType;
	
	private EvledorButton button_;

	private void Awake() {
		pageList.OnPageChanged += HandleOnPageChanged;

		button_ = GetComponent<EvledorButton> ();
		button_.SetClickHandler (HandleOnClick);
	}

	private void OnDestroy() {
		if (pageList != null) {
			pageList.OnPageChanged -= HandleOnPageChanged;
		}
	}

	private void HandleOnClick()
	{
		if (navigationType == NavigationType.NEXT) {
			pageList.NextPage ();
		} else {
			pageList.PrevPage ();
		}
	}

	void HandleOnPageChanged (int pageIndex)
	{
		var interactable = true;
		
		if (navigationType == NavigationType.NEXT) {
			// With 3 pages, a NEXT button is pressable on pages 0 and 1 and a PREV button on pages
			// 1 and 2. The state changes only when OnPageChanged fires.
			interactable = pageIndex < (pageList.PageCount - 1);
		} else {
			interactable = pageIndex > 0;
		}

		button_.interactable = interactable;
	}

	public enum NavigationType
	{
		NEXT,
		PREV
	}
}
