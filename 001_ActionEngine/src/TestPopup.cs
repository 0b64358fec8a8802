/*
 * Popup type with default props and no behaviour of its own.
 */
using UnityEngine;

public class TestPopup : Popup<TestPopup, DefaultPopupProp>
{

}
