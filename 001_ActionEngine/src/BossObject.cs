/*
 * Shows the boss model only when the player's state for the inspector-set world level is open or
 * completed. Initialize must run before anything else, since it fetches that level state through
 * the service locator and applies the visibility.
 */
using ActionEngine;
using UnityEngine;

public sealed class BossObject : MonoBehaviour {
	[SerializeField] private int level;
	
	private PlayerLevelState state_;
	
	[SerializeField] private GameObject modelObj;
	[SerializeField] private AEScriptRunner appearAEX;
	[SerializeField] private AEScriptRunner dieAEX;
	
	public int Level {
		get { return level; }
	}
	
	public AEScriptRunner AppearAEX {
		get { return appearAEX; }
	}
	
	public AEScriptRunner DieAEX {
		get { return dieAEX; }
	}
	
	public void Initialize() {
		PlayerGameService Game = Backpack.Locator.Resolve<PlayerStateManager>().GetService<PlayerGameService>();
		state_ = Game.GetLevelState(LevelId.WorldLevel(level));
		
		UpdateDisplay();
	}
	
	private void UpdateDisplay() {
		// 활성화 처리
		bool active = state_.IsOpenOrCompleted;
		SetVisible(active);
	}

	public void SetVisible(bool visible) {
		modelObj.SetActive(visible);
	}
}
