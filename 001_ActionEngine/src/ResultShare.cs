/*
 * Carries the data for a level result card, and ResultShare draws that card and captures it at
 * 1024×512. SaveScreenshot fills the title, stars, trophies, scores, time, cookie and move counts,
 * then swaps sprites and the cookie label by Kind. It disables retry on cube levels and puts the
 * mascot on the Screenshot layer before capturing. GetKind maps a level kind to the Kind that
 * selects these styles.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class ResultShareParam {
	public string levelTitle;
	public LevelId levelId;
	public int stars;
	public int score;
	public int bestScore;
	
	public string mascotId;
	public bool showTrophies;
	public LevelChallengeState trophies;
	public bool firstClear;
	public ResultShare.Kind kind;
	
	public int time;
	public int cookies, maxCookies;
	public int rotation, move;
}

public sealed class ResultShare : MonoBehaviour {
	public enum Kind {
		DEFAULT,
		CUBE_LEVEL,
		SPECIAL_LEVEL
	}
	
	// Member
	//........................
	[SerializeField] private CameraScreenshot shot;
	[SerializeField] private Text titleText;
	[SerializeField] private Text scoreText, bestScoreText;
	[SerializeField] private GameObject[] starObjs;
	[SerializeField] private GameObject trophyPanel;
	[SerializeField] private GameObject[] trophies;
	[SerializeField] private GameObject firstClear;
	[SerializeField] private GameObject cubeLevelClear;
	[SerializeField] private Text timeText;
	[SerializeField] private Text cookieText;
	[SerializeField] private Text rotationText, moveText;
	[SerializeField] private Text cookieLabel;
	[SerializeField] private Transform mascotParent;
	[SerializeField] private EvledorButton retryButton;
	[SerializeField] private Image titleBar, bottomBox, scoreBox;
	
	[Header("Resources")]
	[SerializeField] private Sprite defaultTitleSpr;
	[SerializeField] private Sprite defaultBoxSpr;
	[SerializeField] private Sprite defaultScoreBoxSpr;
	
	[SerializeField] private Sprite cubeTitleSpr;
	[SerializeField] private Sprite cubeBoxSpr;
	
	[SerializeField] private Sprite specialTitleSpr;
	[SerializeField] private Sprite specialBoxSpr;
	[SerializeField] private Sprite specialScoreBoxSpr;
	
	// Public
	//........................
	public static Kind GetKind(LevelKind levelKind) {
		switch (levelKind) {
			case LevelKind.CUBE_LEVEL:		return Kind.CUBE_LEVEL;
			case LevelKind.SPECIAL_LEVEL:	return Kind.SPECIAL_LEVEL;
		}
		// Every level kind other than cube and special gets the default style.
		return Kind.DEFAULT;
	}
	
	public void SaveScreenshot(ResultShareParam p, string savePath, System.Action onComplete) {
		{ // 제목
			titleText.text = p.levelTitle;
		}
		// 별
		for (int i = 0; i < starObjs.Length; i++) {
			// A star object is shown when its index is below the star count. With three objects, 2
			// stars shows the first two, 0 or less shows none and more than three shows all.
			bool active = p.stars > i;
			starObjs[i].SetActive(active);
		}
		{ // 트로피
			trophyPanel.SetActive(p.showTrophies);
			for (int i = 0; i < trophies.Length; i++) {
				// Trophy i appears when phase i's success flag is set in the trophies bit set. The
				// flags are applied even when the whole panel is hidden.
				LevelChallengeState flag = LevelChallengeStateUtility.GetPhaseSuccessFlag(i);
				trophies[i].SetActive(FlagUtility.IsSet(p.trophies, flag));
			}
		}
		{ // 점수
			scoreText.text = p.score.ToString();
			bestScoreText.text = p.bestScore.ToString();
		}
		{ // 정보
			bool isCubeLevel = p.kind == Kind.CUBE_LEVEL;
			
			timeText.text = DateTimeUtil.FormatTime2((float)p.time);
			// For example, 12 of 30 cookies is shown as "12/30".
			cookieText.text = string.Format("{0}/{1}", p.cookies, p.maxCookies);
			rotationText.text = p.rotation.ToString();
			moveText.text = p.move.ToString();
			
			firstClear.SetActive(p.firstClear);
			cubeLevelClear.SetActive(isCubeLevel);
			ApplySprites(p.kind);
			
			// On cube levels the count row keeps the same cookies/maxCookies numbers but gets the
			// cube label.
			cookieLabel.text = isCubeLevel ? Locale.Text("result_share.cube_label") : Locale.Text("result_share.cookie_label");
			
			// 큐브 레벨에서는 Disable로 만든다.
			bool retryActive = !isCubeLevel;
			retryButton.SetInteractable(retryActive);
		}
		{ // 마스코트
			GameObject mascotObj = PopupMascotUtility.ReplaceMascot(mascotParent, p.mascotId);
			mascotObj.SetLayerRecursively(LayerMask.NameToLayer("Screenshot"));
		}
		
		// 화면 캡쳐
		shot.SaveScreenshot(1024, 512, savePath, 1, onComplete);
	}
	
	// Private
	//........................
	private void ApplySprites(Kind kind) {
		// Cube levels get their own title and bottom box but keep the default score box. Special
		// levels swap all three sprites, and any other kind uses the defaults.
		if (kind == Kind.CUBE_LEVEL) {
			titleBar.sprite = cubeTitleSpr;
			bottomBox.sprite = cubeBoxSpr;
			scoreBox.sprite = defaultScoreBoxSpr;
			
		} else if (kind == Kind.SPECIAL_LEVEL) {
			titleBar.sprite = specialTitleSpr;
			bottomBox.sprite = specialBoxSpr;
			scoreBox.sprite = specialScoreBoxSpr;
			
		} else {
			titleBar.sprite = defaultTitleSpr;
			bottomBox.sprite = defaultBoxSpr;
			scoreBox.sprite = defaultScoreBoxSpr;
		}
	}
}
