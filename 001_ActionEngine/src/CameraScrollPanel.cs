/*
 * Turns pointer drags and mouse-wheel input into a one-dimensional scroll position on a
 * CameraScroller, with inertia after release and a spring back when the position ends outside the
 * scroller's range. A drag follows one pointer and maps its screen offset from the start point
 * into scroll units, while LateUpdate feeds that pointer's position to the velocity tracker each
 * frame. On release the tracked velocity either starts an inertia coroutine or, if too slow, a
 * spring back. Every animation goes through scroller.StartAnimation, which stops the previous one,
 * so a new drag or wheel event cancels any motion in flight.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public sealed class CameraScrollPanel : MonoBehaviour,
	IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
{
	/// <summary>
	/// Speeds at or below this, in scroll units per second, end inertia and hand over to the spring
	/// back.
	/// </summary>
	[SerializeField]	float velocityThreshold = 1f;
	/// <summary>
	/// Lerp factor per second used to damp inertia; ten times this is used while the position is
	/// outside the range.
	/// </summary>
	[SerializeField]	float velocityDecelerationRate = 5f;
	[SerializeField]	float wheelScrollPower = 100f;
	[SerializeField]	float scrollSensitivity = 70f;

	[SerializeField]	CameraScroller scroller;

	Vector2 pointerStartPos_;
	float scrollStartPos_;
	PointerEventData draggingPointer_;

	VelocityTracker tracker_ = new VelocityTracker();
	

	float GetScrollerPosition() {
		return scroller.Position;
	}
	void SetScrollerPosition(float position) {
		scroller.Position = position;
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		// Only the pointer that began the drag is followed; other pointers are ignored until it
		// ends.
		if (draggingPointer_ != null) {
			// いまスクロール中(別指で)
			return;
		}

		pointerStartPos_ = eventData.position;
		scrollStartPos_ = GetScrollerPosition();
		draggingPointer_ = eventData;

		OnUserScrollStart();

		// The tracker is cleared so samples from an earlier drag do not leak into this release
		// velocity.
		tracker_.Clear();
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (draggingPointer_ == null || 
			draggingPointer_.pointerId != eventData.pointerId) {
			// 別の指の操作
			return;
		}

		var delta = eventData.position - pointerStartPos_;
		// The sign is inverted: moving the pointer up by 10% of the screen height with sensitivity
		// 70 gives 7, so the position ends 7 below where the drag began.
		var pos = scrollStartPos_ + -ScreenDistanceToScrollValue(delta);
		SetScrollerPosition(pos);
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		if (draggingPointer_ == null || 
			draggingPointer_.pointerId != eventData.pointerId) {
			// 別の指の操作
			return;
		}

		// One last sample at the release point, so the velocity includes the final movement.
		tracker_.TrackWithUnityTime(eventData.position);
		draggingPointer_ = null;

		OnUserScrollEnd();
	}

	void LateUpdate()
	{
		bool dragging = draggingPointer_ != null;
		if (dragging) {
			// ドラッグ中は追跡(OnEndDragはLateUpdateの前に来るので問題ない)
			tracker_.TrackWithUnityTime(draggingPointer_.position);
		}
	}

	public void OnScroll(PointerEventData eventData)
	{
		scroller.StopAnimation();	// スクロールをキャンセル

		// One wheel notch (y = 1) with power 100 becomes a velocity of 100, moving the position by
		// -100 per second at first.
		var delta = eventData.scrollDelta.y * wheelScrollPower;
		StartVelocityScroll(delta);
	}




	void OnUserScrollStart()
	{
		// 操作開始
		scroller.StopAnimation();
	}

	void OnUserScrollEnd()
	{
		var releaseSpeed = tracker_.GetVelocity();
		var velocity = ScreenDistanceToScrollValue(releaseSpeed);
		if (Mathf.Abs(velocity) <= velocityThreshold) {
			// 強度が足りないので停止、跳ね返り開始
			StartSpringBack();
		} else {
			// 放出したやつを継続
			StartVelocityScroll(velocity);
		}
	}

	void StartVelocityScroll(float velocity)
	{
		scroller.StartAnimation(UpdateAndApplyVelocity(velocity));
	}

	IEnumerator UpdateAndApplyVelocity(float velocity)
	{
		while (true) {
			var dt = Time.unscaledDeltaTime;	// 慣性はゲームスピードに依存しない

			var pos = GetScrollerPosition();

			// The check runs before moving, so a starting velocity already under the threshold
			// goes straight to the spring back.
			if (Mathf.Abs(velocity) <= velocityThreshold) {
				// 限界が近いなら終了
				break;
			}
			
			// スクロール位置を操作
			pos += -velocity * dt;
			SetScrollerPosition(pos);

			// 減衰させる
			if (IsInNormalScrollBounds()) {
				velocity = Mathf.Lerp(velocity, 0f, dt * velocityDecelerationRate);
			} else {
				// Outside the range damping is ten times stronger: at 60 fps with rate 5 the
				// factor is about 0.083 inside, keeping about 92% of the velocity per frame, and
				// about 0.83 outside, keeping about 17%.
				velocity = Mathf.Lerp(velocity, 0f, dt * velocityDecelerationRate * 10f);
			}

			yield return null;
		}

		StartSpringBack();
	}

	void StartSpringBack()
	{
		if (IsInNormalScrollBounds()) {
			// 範囲内なので終了
			return;
		}

		// The target is whichever edge the position has passed.
		float targetPos = 0.0f;
		float pos = GetScrollerPosition();
		var min = scroller.MinPosition;
		var max = scroller.MaxPosition;
		if (pos < min) {
			targetPos = min;
		} else if (pos > max) {
			targetPos = max;
		}

		scroller.StartAnimation(SpringBack(targetPos));
	}

	// 範囲外から元に戻す時の動き
	IEnumerator SpringBack(float targetPos)
	{
		// y座標はboundsの値に寄ってもらう
		float velocity = 0f;
		while (true) {
			// Smooth time is 0.05 s; this coroutine never ends by itself and runs until
			// StopAnimation or another StartAnimation replaces it.
			var pos = Mathf.SmoothDamp(GetScrollerPosition(), targetPos, ref velocity, 0.05f,
										Mathf.Infinity, Time.unscaledDeltaTime);
			SetScrollerPosition(pos);

			yield return null;
		}
	}

	bool IsInNormalScrollBounds()
	{
		var pos = GetScrollerPosition();
		return pos >= scroller.MinPosition && pos <= scroller.MaxPosition;
	}

	float ScreenDistanceToScrollValue(Vector3 distance)
	{
		// Dividing by screen height keeps the mapping independent of resolution: a drag over the
		// full screen height equals scrollSensitivity units.
		var v = 1f / Screen.height;
		return distance.y * v * scrollSensitivity;
	}

}
