/*
 * Turns a mascot, a level result or a friend-beaten event into an image plus text and hands both
 * to the native share bridge. Each entry instantiates its card prefab, opens a spinner and has the
 * card save a screenshot under persistentDataPath. In the capture callback it dismisses the
 * spinner, destroys the card and shares the image with text, hashtag and download link. Awake
 * resolves services from the locator, so the entries need Awake to have run first.
 */
using System;
using System.Text;
using UnityEngine;
using AppetizerPlugin;

public sealed class ShareManager : MonoBehaviour {
	// Shortcut
	//........................
	[SerializeField] private GameObject mascotShare;
	[SerializeField] private GameObject resultShare;
	[SerializeField] private GameObject friendBeatenShare;
	
	private AchievementManager achievementManager_;
	private PlayerGameService gameService_;
	
	// Event
	//........................
	private void Awake() {
		achievementManager_ = Backpack.Locator.Resolve<AchievementManager>();
		gameService_ = Backpack.Locator.Resolve<PlayerStateManager>().GetService<PlayerGameService>();
	}
	
	// Public
	//........................
	public void ShareMascot(string mascotId) {
		GameObject obj = Instantiate(mascotShare);
		MascotShare shareScript = obj.GetComponent<MascotShare>();
		
		int lastUnlockedWorld = gameService_.GetLastUnlockedWorld();
		// Random.Range with ints excludes the upper bound, so this picks a world from 1 to
		// lastUnlockedWorld inclusive. A last unlocked world of 3 gives 1, 2 or 3.
		int world = UnityEngine.Random.Range(1, lastUnlockedWorld + 1);
		
		// Fixed file names mean each share overwrites the previous image of the same kind.
		string savePath = GetPlatformSavePath("share_mascot.png");
		string shareText = Locale.Text("mascot." + mascotId + "_share_msg");
		
		// Capture the image
		var spinner = Spinner.Open(0f);
		shareScript.SaveScreenshot(world, mascotId, savePath, () => {
			spinner.Dismiss();
			DestroyImmediate(obj);
			Share(savePath, shareText, GetAppDownloadLink());
		});
	}
	
	public void ShareResult(ResultShareParam p) {
		GameObject obj = Instantiate(resultShare);
		ResultShare shareScript = obj.GetComponent<ResultShare>();
		
		string savePath = GetPlatformSavePath("share_result.png");
		string locale = "share.game_result";
		LevelId levelId = p.levelId;
		string levelTitle = p.levelTitle;
		if (Locale.Instance.GetLang() == LocaleLang.LANG_KOREAN) {
			// Only for Korean, the last digit of the level number picks the text key. Level 14
			// (digit 4) uses the alternate key, while level 13 keeps the default.
			int last = levelId.level % 10;
			if (last == 2 || last == 4 || last == 5 || last == 9) {
				locale = "share.game_result_lul";
			}
		}
		string shareText = Locale.Format(locale, levelTitle);
		
		// Capture the image
		var spinner = Spinner.Open(0f);
		shareScript.SaveScreenshot(p, savePath, () => {
			spinner.Dismiss();
			DestroyImmediate(obj);
			Share(savePath, shareText, GetAppDownloadLink());
		});
	}
	
	public void ShareFriendBeaten(FriendBeatenShareParam p) {
		GameObject obj = Instantiate(friendBeatenShare);
		FriendBeatenShare shareScript = obj.GetComponent<FriendBeatenShare>();
		
		string savePath = GetPlatformSavePath("share_friend_beaten.png");
		string shareText = Locale.Format("share.friend_beaten", p.levelTitle);
		
		// Capture the image
		var spinner = Spinner.Open(0f);
		shareScript.SaveScreenshot(p, savePath, () => {
			spinner.Dismiss();
			DestroyImmediate(obj);
			Share(savePath, shareText, GetAppDownloadLink());
		});
	}
	
	private string GetAppDownloadLink() {
		return GameConfig.Default.GetAppDownloadLink();
	}
	
	private string GetPlatformSavePath(string fileName) {
		return Application.persistentDataPath + "/" + fileName;
	}
	
	private void Share(string imagePath, string text, string url) {
		StringBuilder sb = new StringBuilder();
		sb.Append(text);
		sb.Append(' ').Append(Locale.Text("share.hash_tag"));
		// The text is "message hashtag link", and the link is added only when it is non-null and
		// non-empty.
		if (url != null && url.Length > 0) {
			sb.Append(' ').Append(url);
		}
		string fullText = sb.ToString();
		
		IntentShareBridge.Instance.Share(Locale.Text("share.chooser_title"), imagePath, fullText);
		// The share is counted as soon as the bridge call returns, without waiting for any result
		// from it.
		OnShareSuccess();
	}

	private void OnShareSuccess() {
		// The "share" record is incremented by 1 after a one-second delay.
		Co.Delay(() => {
			// Record
			RecordManager.Incremental("share", 1f);
		}, 1f);
	}
}
