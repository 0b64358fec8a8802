/*
 * Holds a page's index within its EvledorPageList, assigned whenever the list refreshes.
 */
using UnityEngine;
using UnityEngine.UI;

public class EvledorPageListItem : MonoBehaviour
{
	public int PageIndex { get; private set; }

	public bool IsActive
	{
		get
		{
			// False until a refresh has assigned this page.
			if (parent_ == null) {
				return false;
			}

			return parent_.CurrentIndex == PageIndex;
		}
	}

	private EvledorPageList parent_;
	internal void _SetPageIndex(EvledorPageList parent, int pageIndex)
	{
		this.parent_ = parent;
		this.PageIndex = pageIndex;
	}
}
