/*
 * Receives a Unity Color through a single callback, OnColorUpdate.
 */
using UnityEngine;

public interface ICustomColorRenderer {
	void OnColorUpdate(Color color);
}
