using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 표 셀의 크기를 조정하기 위한 Delegator.
/// LayoutGroup이 알 수 있도록 셀 컴포넌트의 실제 크기를 알려줌.
/// </summary>
[RequireComponent(typeof(RectTransform))]
[DisallowMultipleComponent]
[ExecuteInEditMode]
public class EvledorLayoutDelegator : UIBehaviour, ILayoutElement
{
	[SerializeField]
	private MonoBehaviour targetLayoutElement;

	[SerializeField]
	private float forcedMinWidth;

	private RectTransform rectTr_;
	/// <summary>
	/// Cached on first access so the layout getters do not call GetComponent every pass.
	/// </summary>
	private RectTransform rectTransform { get { return rectTr_ ?? (rectTr_ = GetComponent<RectTransform> ()); } }
	private ILayoutElement layoutElem { get { return targetLayoutElement as ILayoutElement; } }

	public float flexibleHeight { get { return layoutElem == null ? 0 : layoutElem.flexibleHeight; } }

	/// <summary>
	/// Min and preferred widths are raised to forcedMinWidth, so a target reporting 10 with
	/// forcedMinWidth 40 reports 40; the flexible width and heights pass through unchanged.
	/// </summary>
	public float flexibleWidth { get { return layoutElem == null ? 0 : layoutElem.flexibleWidth; } }

	/// <summary>
	/// A high priority makes the layout system prefer these values over other layout elements on
	/// the same object.
	/// </summary>
	public int layoutPriority { get { return 999; } }

	public float minHeight { get { return layoutElem == null ? 0 : layoutElem.minHeight; } }

	public float minWidth { get { return layoutElem == null ? 0 : Mathf.Max (layoutElem.minWidth, forcedMinWidth); } }

	public float preferredHeight { get { return layoutElem == null ? 0 : layoutElem.preferredHeight; } }

	public float preferredWidth { get { return layoutElem == null ? 0 : Mathf.Max (layoutElem.preferredWidth, forcedMinWidth); } }

	/// <summary>
	/// Nothing to compute here; the target element supplies the values read by the properties.
	/// </summary>
	public void CalculateLayoutInputHorizontal () {}

	public void CalculateLayoutInputVertical () {}

	private int lastHash_;

	private void LateUpdate () 
	{
		var e = layoutElem;
		if (e == null) {
			return;
		}

		// Combines all six reported sizes so any change in the target's layout values triggers one
		// rebuild, not one per frame.
		var hash = HashCode.GetHashCode (
			e.flexibleWidth.GetHashCode (), e.flexibleHeight.GetHashCode (), 
			e.minWidth.GetHashCode (), e.minHeight.GetHashCode (), 
			e.preferredWidth.GetHashCode (), e.preferredHeight.GetHashCode ()
		);

		if (hash == lastHash_) {
			return;
		}

		lastHash_ = hash;

		SetDirty ();
	}

	public void SetDirty ()
	{
		// A disabled object is skipped; rebuilding it would have no visible effect.
		if (!isActiveAndEnabled) {
			return;
		}

		LayoutRebuilder.MarkLayoutForRebuild (rectTransform);
	}
}
