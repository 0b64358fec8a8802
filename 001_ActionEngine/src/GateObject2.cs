/*
 * Places a gate on the level map: it fills the door and lock displays from the gate's data and
 * player state, and listens on the state so the locks redraw when it changes. A click on an opened
 * gate queues a blocking sequence on the world scene that scrolls the camera to the gate and then
 * opens the gate popup. The unlock animation runs through an action engine script fed with the
 * keys' closed and open positions.
 */
using UnityEngine;
using System.Collections;

public sealed class GateObject2 : MonoBehaviour, ILevelObject
{
	[SerializeField] GateDisplay2 display;
	[SerializeField] GateLockDisplay2[] lockerDisplays;
	[SerializeField] ActionEngine.AEScriptRunner unlockAEX;
	[SerializeField] StaticTransformCorrector keysTransformCorrector;
	[SerializeField] Vector3 keysClosedPos = Vector3.zero;
	[SerializeField] Vector3 keysOpenPos = Vector3.zero;
	public Puppy.WorldData.GateData Data { get; private set; }
	public PlayerGateState State { get; private set; }

	public int Level {
		get {
			// Level reads 0 until Initialize supplies data.
			if (Data == null) {
				return 0;
			} else {
				return Data.level;
			}
		}
	}




	public void Initialize(Puppy.WorldData.GateData data, PlayerGateState state)
	{
		Data = data;
		State = state;
		
		display.SetClickHandler(OnButtonClick);
		
		UpdateDisplay();

		// The listener is added after the first draw; OnDestroy removes it, with a null guard for
		// gates never initialized.
		State.Listen(UpdateLockerDisplays);
	}

	void OnDestroy()
	{
		if (State != null) {
			State.Unlisten(UpdateLockerDisplays);
		}
	}

	public Vector3 GetPinPosition()
	{
		return transform.position + new Vector3(0, 0, -2f);
	}

	/// <summary>
	/// Gates hold no pins, so both pin stack methods do nothing.
	/// </summary>
	public void InsertToPinStack(Transform tr, int index)
	{
		// 乗せられない
	}

	public void RelayoutPinStack(bool tween)
	{
		// 同じく
	}


	void OnButtonClick()
	{
		// Clicks do nothing unless the gate's progress is OPENED.
		if (State.progress != GateProgress.OPENED) {
			return;
		}

		Open();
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

		Popup<GatePopup, GatePopupProp>.Create().SetData(Data).SetState(State).Open();
		yield break;
	}

	public void SetClosed()
	{
		display.SetDoorClosed(true);
	}

	public void UpdateDisplay()
	{
		bool unlocked = State.IsUnlocked;
		display.SetDoorClosed(!unlocked);

		// The keys' local position follows the unlock state.
		keysTransformCorrector.localPos = unlocked ?
			keysOpenPos : keysClosedPos;

		UpdateLockerDisplays();
	}

	void UpdateLockerDisplays()
	{
		for (int i = 0; i < lockerDisplays.Length; i++) {
			GateLockDisplay2 display = lockerDisplays[i];
			// Slot i reads progress and friend id for index i, so the display array order must
			// match the state's locker order.
			GateLockerProgress lockerProgress = State.GetLockerProgress(i);
			string friendId = State.GetLockerFriendId(i);

			display.UpdateDisplay(lockerProgress, friendId);
		}
	}

	public CustomYieldInstruction PlayOpenAction()
	{
		// Both script variables are set before Play so the script moves the keys between these two
		// positions.
		unlockAEX.FindData("$keys_closed_pos").SetVector3(keysClosedPos);
		unlockAEX.FindData("$keys_open_pos").SetVector3(keysOpenPos);

		return unlockAEX.Play().WaitForCompletion();
	}

}
