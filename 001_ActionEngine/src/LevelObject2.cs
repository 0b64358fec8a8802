/*
 * Binds a map level to its data and player state: it drives a LevelDisplay2 from progress, stars
 * and cube-level status, and enables the button when the level is playable. Friend pins come from
 * the shared object pool, are parented under the pin stack and go back to the pool in
 * ClearFriends. A click on a playable level logs an event and queues a blocking sequence that
 * scrolls the camera to the level and opens the game start popup. Initialize must run first, since
 * the other members read the data, state and game service it sets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class LevelObject2 : MonoBehaviour, ILevelObject
{
	
	[SerializeField] PinStack pinStack;
	[SerializeField] LevelDisplay2 display;
	[SerializeField] ActionEngine.AEScriptRunner cubePinAEX;

	public Vector3 PinStackPosition {
		get {
			return pinStack.transform.position;
		}
	}

	public ActionEngine.AEScriptRunner CubePinAEX {
		get {
			return cubePinAEX;
		}
	}


	Puppy.WorldData.LevelData data_;
	PlayerLevelState state_;
	List<FriendPin> stackedFriends_ = new List<FriendPin>();
	PlayerGameService gameService_;

	public int Level {
		get {
			// Before Initialize data_ is null, so reading Level throws.
			return data_.level;
		}
	}

	public void Initialize(Puppy.WorldData.LevelData data, PlayerLevelState state)
	{
		data_ = data;
		state_ = state;

		gameService_ = Backpack.Locator.Resolve<PlayerStateManager>().GetService<PlayerGameService>();

		// Existing children are placed without a tween before the first draw.
		RelayoutPinStack(false);

		UpdateDisplay();
		display.SetClickHandler(OnButtonClick);
		display.SetButtonEnabled(IsPlayable());
	}

	public void RefreshDisplay()
	{
		UpdateDisplay();
	}

	public Vector3 GetPinPosition()
	{
		// Pins are anchored one unit below the stack origin.
		return pinStack.transform.position + new Vector3(0, -1f);
	}

	public int GetFriendsCount()
	{
		return stackedFriends_.Count;
	}

	public void InsertFriend(string friendId)
	{
		var friend = CreateFriendPin(friendId);
		stackedFriends_.Add(friend);
		// The new pin becomes the first child, index 0; no relayout happens here, so callers
		// follow up with RelayoutPinStack.
		InsertToPinStack(friend.transform);
	}

	public void ClearFriends()
	{
		for (int i = 0; i < stackedFriends_.Count; i++) {
			var friend = stackedFriends_[i];
			ObjectPool.Default.PoolObject(friend.gameObject);
		}
		stackedFriends_.Clear();
		// PinStack.Relayout returns at once if the stack has no children.
		pinStack.Relayout(true);
	}

	FriendPin CreateFriendPin(string friendId)
	{
		var obj = ObjectPool.Default.GetObjectForType("FriendPin", false, true);
		var friend = obj.GetComponentInChildren<FriendPin>();
		friend.SetFriendId(friendId);
		return friend;
	}

	public void InsertToPinStack(Transform tr, int index = 0)
	{
		tr.parent = pinStack.transform;
		tr.SetSiblingIndex(index);
	}

	public void RelayoutPinStack(bool tween)
	{
		pinStack.Relayout(tween);
	}

	void OnButtonClick()
	{
		if (!IsPlayable()) {
			return;
		}

		LogMediator.LogEvent("ui", "click_level_object", Level);

		Open();
	}

	bool IsPlayable()
	{
		// GameConfig's playAnyLevel makes every level playable, closed ones included.
		return GameConfig.Default.playAnyLevel || state_.progress != LevelProgress.CLOSED;
	}

	public void Open()
	{
		World3DScene.Instance.EnqueueBlockingSequence(CoOpenLevel());
	}

	IEnumerator CoOpenLevel()
	{
		// ドア中央に寄せる 少し時間をかける 固定値なので注視点動的変化非対応
		var scroller = World3DScene.Instance.Scroller;
		yield return scroller.ScrollCenterTo(
			transform.position, 0, null);

		Popup<GameStartPopup, GameStartPopupProp>.Create().SetLevelId(LevelId.WorldLevel(data_.level)).Open();
		yield break;
	}

	public void SetClosed()
	{
		display.SetStars(false, 0);
		// The display takes progress as an int, hence the casts.
		display.SetTextColor((int) LevelProgress.CLOSED);
		display.SetMeshColor((int) LevelProgress.CLOSED);
	}

	// テキストの色だけ 色の変化を呼ぶバトン
	public void UpdateTextOnly()
	{
		display.SetTextColor((int)state_.progress);
	}

	public void UpdateDisplay()
	{
		int level = data_.level;
		LevelId levelId = LevelId.WorldLevel(level);
		bool isCubeLevel = gameService_.IsCubeLevel(levelId);
		bool isClearedCubeLevel = gameService_.IsClearedCubeLevel(levelId);

		// The cube pin shows only for a cube level that has not been cleared.
		bool showCubePin = isCubeLevel && (!isClearedCubeLevel);
		SetCubePinVisible(showCubePin);

		display.SetNumber(level.ToString());
		// Stars are hidden for closed levels and otherwise show collectedStars.
		display.SetStars(state_.progress != LevelProgress.CLOSED, state_.collectedStars);
		display.SetTextColor((int) state_.progress);
		display.SetMeshColor((int) state_.progress);
		display.SetButtonEnabled(IsPlayable());
	}

	public void SetCubePinVisible(bool visible)
	{
		display.SetCubePinVisible(visible);
	}

	public void PlayActivateAction()
	{
		// 先に色だけ変えておいて
		UpdateTextOnly();

		// アクションが終わったらアイコンの表示を切り替える
		display.PlayActivateAction(() =>
		{
			// Everything else, including stars, mesh and button state, is refreshed only after the
			// activation action completes.
			UpdateDisplay();
		});
	}
}
