/*
 * Popup properties carrying only an OnRefilled callback.
 */
using System;
using UnityEngine;

public sealed class NoHeartPopupProp : PopupProp<NoHeartPopupProp>
{
	public Action OnRefilled { get; private set; }
}
