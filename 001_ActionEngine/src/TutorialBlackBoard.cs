/*
 * A single-instance overlay that fades its color multiplier in or out. Each fade first kills
 * tweens tagged with this object, so a new call replaces a fade still running.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class TutorialBlackBoard : MonoBehaviour
{
	[SerializeField] ColorMultiplier color;
	public static TutorialBlackBoard Instance { get; private set; }

	void Awake()
	{
		if (Instance != null)
		{
			throw new Exception("TutorialBlackBoard is already exist.");
		}

		Instance = this;
	}

	public void Show(float duration = 1.0f, float alpha = 0.9f)
	{
		DOTween.Kill(this);

		color.DOFade(alpha, duration).SetId(this);
	}

	public void Hide(float duration = 1.0f)
	{
		DOTween.Kill(this);

		color.DOFade(0, duration).SetId(this);
	}
}
