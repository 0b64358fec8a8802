/*
 * Sets the balloon's text, then shows its object; Hide only deactivates it.
 */
using UnityEngine;

public class TextBalloon : MonoBehaviour
{
	public PTextMesh textMesh;
	public void Show(string text)
	{
		textMesh.Text = text;
		gameObject.SetActive(true);
	}
	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
