/*
 * Builds a card from a level title and two player profiles, then saves a 512×512 screenshot of it.
 * The public entry starts a coroutine that fills the texts and images, waits one unscaled second,
 * and starts the capture. It then polls every frame until the capture callback sets a flag and
 * only then invokes the optional onComplete.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public sealed class FriendBeatenShare : MonoBehaviour {
	// Member
	//........................
	[SerializeField] private CameraScreenshot shot;
	[SerializeField] private Text levelTitleText;
	[SerializeField] private ProfileGroup me, other;
	
	// Public
	//........................
	public void SaveScreenshot(FriendBeatenShareParam p, string savePath, Action onComplete) {
		Co.Run(_SaveScreenshot(p, savePath, onComplete));
	}
	
	// Private
	//........................
	private IEnumerator _SaveScreenshot(FriendBeatenShareParam p, string savePath, Action onComplete) {
		levelTitleText.text = p.levelTitle;
		me.Apply(p.me);
		other.Apply(p.other);
		
		yield return Co.WaitForUnscaledSeconds(1f); // 이미지 다 로딩 될때까지
		
		bool completed = false;
		shot.SaveScreenshot(512, 512, savePath, 1, () => {
			completed = true;
		});
		
		while (!completed) yield return null;
		// onComplete may be null; it runs only after the capture callback has fired.
		if (onComplete != null) onComplete();
	}
	
	// Class
	//........................
	[Serializable]
	public sealed class ProfileGroup {
		public Text nameText;
		public EvledorProfileImage profileImage;
		public Text scoreText, rankText;
		
		/// <summary>
		/// All four fields must be assigned in the inspector; rank and score are shown as plain
		/// integer text.
		/// </summary>
		public void Apply(FriendBeatenProfile profile) {
			nameText.text = profile.name;
			profileImage.SetImage(profile.profileUrl);
			rankText.text = profile.rank.ToString();
			scoreText.text = profile.score.ToString();
		}
	}
}
