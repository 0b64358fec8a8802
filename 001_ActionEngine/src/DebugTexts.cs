/*
 * Keeps one scene-wide DebugTexts reference, throwing if a second instance wakes, and starts with
 * the in-game play log text hidden.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DebugTexts : MonoBehaviour
{
	public Text inGamePlayLogText;

	public static DebugTexts instance
	{
		get;
		private set;
	}

	void Awake()
	{
		if (instance != null)
		{
			throw new Exception("DebugTexts must be only one.");
		}

		instance = this;

		inGamePlayLogText.gameObject.SetActive(false);
	}
}
