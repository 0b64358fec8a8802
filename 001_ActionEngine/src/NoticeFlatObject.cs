/*
 * Balloon that shows a sprite chosen by name and can be shown or hidden with a tween or at once.
 * SetVisible ignores a request that matches the current active flag. Otherwise it kills all three
 * actions so none run together, then either sets scale and active flag directly or plays the show
 * or hide action. Awake starts it hidden.
 */
using System;
using UnityEngine;

public class NoticeFlatObject : MonoBehaviour
{
	[Serializable]
	struct BalloonImage
	{
		public string name;
		public Sprite sprite;
	}

	[SerializeField]
	private SpriteRenderer imageRenderer;

	[SerializeField]
	private BalloonImage[] balloonImages;

	[SerializeField]
	private ActionObject showAction, hideAction, showInSecAction;

	private void Awake()
	{
		SetVisible(false, false);
		gameObject.SetActive(false);
	}

	public void SetVisible(bool visible, bool useTween = true)
	{
		if (visible == gameObject.activeSelf) {
			return;
		}

		Vector3 scale = visible ? Vector3.one : Vector3.zero;

		showAction.Kill();
		hideAction.Kill();
		showInSecAction.Kill();

		if (!useTween) {
			// Without a tween the scale and the active flag change together.
			transform.localScale = scale;
			gameObject.SetActive(visible);
			return;
		}

		if (visible)
			showAction.Play();
		else
			hideAction.Play();
	}
    
    public void SetImage(string name)
    {
        // The first entry with a matching name wins; an unknown name leaves the current sprite.
        foreach (var img in balloonImages) {
            if (img.name == name) {
                imageRenderer.sprite = img.sprite; 
                break;
            }
        }
    }

    public void ShowInSeconds(int direction, string imageName, float seconds)
    {
        showAction.Kill();
        hideAction.Kill();

        // The wait time reaches the action through its $wait_sec variable before it plays.
        showInSecAction.Set("$wait_sec", seconds);
        showInSecAction.Play();
    }
}
