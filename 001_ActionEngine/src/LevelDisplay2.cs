/*
 * Renders a level button on the map: number text, star sprites, and a mesh and text color picked
 * from the level's progress, plus a cube pin and an activation overlay. Pointer down and up scale
 * it up and back with a bounce tween, and a click calls the owner's handler only if the button is
 * enabled, the event comes from the first finger, nobody used it yet and the button is near enough
 * to the curved camera. Callers pass progress as an int cast from LevelProgress.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public sealed class LevelDisplay2 :
	MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
	const float CLICK_DISTANCE_THRESHOLD = 70f;	// 3Dオブジェクトに対するクリック可能距離閾値

	[SerializeField] PTextMesh numberText;
	[SerializeField] SpriteRenderer[] stars;
	[SerializeField] Sprite[] activeStarSprs;
	[SerializeField] Sprite[] inactiveStarSprs;
	[SerializeField] MeshFilter meshFilter;
	[SerializeField] Mesh openMesh;
	[SerializeField] Mesh closeMesh;
	[SerializeField] Mesh activeMesh;
	[SerializeField] Color openTextColor;
	[SerializeField] Color closeTextColor;
	[SerializeField] Color activeTextColor;
	public GameObject activateOverlayObj;
	public ActionObject activateAction;
	public GameObject cubePinObj;

	Action onClick_;


	Vector3 orgScale_;
	Tween scaleTween_ = null;
	bool pressed_ = false;
	bool buttonEnabled_ = true;

	void Awake()
	{
		orgScale_ = transform.localScale;
		activateOverlayObj.SetActive(false);
	}


	/// <summary>
	/// Distance is measured to the point returned by GetCurvedPosition, not to the raw transform
	/// position.
	/// </summary>
	float GetDistanceFromCurvedCamera()
	{
		var cam = CurvedCamera.Default;
		var position = transform.position;
		var curvedPosition = cam.GetCurvedPosition(position);
		return Vector3.Distance(cam.transform.position, curvedPosition);
	}


	// Number Textを変更する
	public void SetNumber(string numText)
	{
		numberText.Text = numText;
	}


	// テキスト色を変更(文字を書いてる側の色)
	public void SetTextColor(int color)
	{
		// Any value other than COMPLETED or OPENED falls back to the closed color; SetMeshColor
		// uses the same mapping.
		var c = closeTextColor;
		if (color == (int) LevelProgress.COMPLETED) {
			c = activeTextColor;
		} else if (color == (int) LevelProgress.OPENED) {
			c = openTextColor;
		}
		numberText.Color = c;
	}

	// メッシュ色を変更(周り)
	public void SetMeshColor(int color)
	{
		var mesh = closeMesh;
		if (color == (int)LevelProgress.COMPLETED) {
			mesh = activeMesh;
		} else if (color == (int) LevelProgress.OPENED) {
			mesh = openMesh;
		}

		meshFilter.sharedMesh = mesh;
	}

	public void SetCubePinVisible(bool visible)
	{
		cubePinObj.SetActive(visible);
	}


	public void SetStars(bool visible, int starCount)
	{
		for (int i = 0; i < stars.Length; i++) {
			// Star i is lit when i < starCount: with three stars and a count of 2, stars 0 and 1
			// are active and star 2 inactive. Both sprite arrays are indexed per star, so they
			// need at least as many entries as stars.
			bool on = (i < starCount);

			stars[i].gameObject.SetActive(visible);
			if (visible) {
				stars[i].sprite = on ?
					activeStarSprs[i] : inactiveStarSprs[i];
			}
		}
	}


	public void SetClickHandler(Action onClick)
	{
		onClick_ = onClick;
	}

	public void SetButtonEnabled(bool enabled)
	{
		buttonEnabled_ = enabled;
	}

	//押されたアニメーション
	public void OnPointerDown(PointerEventData eventData)
	{
		if (!buttonEnabled_) {
			return;
		}

		if (!eventData.IsFirstFinger()) {
			// 別の指での操作
			return;
		}

		// Any running tween is killed first; OnKill clears the field, so scaleTween_ only refers
		// to a live tween.
		TweenEx.KillIfExists(scaleTween_);
		scaleTween_ = transform.DOScale(orgScale_ * 1.25f, 0.5f)
			.SetEase(CustomEase.Bounce)
			.OnKill(() => { scaleTween_ = null; });

		SoundPlayer.Play("Button");

		pressed_ = true;
	}

	//押しを戻すアニメーション
	public void OnPointerUp(PointerEventData eventData)
	{
		// Release does nothing unless a press was recorded, so a release without a prior press
		// leaves the scale alone.
		if (!pressed_ || !buttonEnabled_) {
			return;
		}

		TweenEx.KillIfExists(scaleTween_);
		scaleTween_ = transform.DOScale(orgScale_, 0.5f)
			.SetEase(CustomEase.Bounce)
			.OnKill(() => { scaleTween_ = null; });

		pressed_ = false;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (!buttonEnabled_) {
			return;
		}

		if (!eventData.IsFirstFinger()) {
			// 別の指で操作
			return;
		}

		if (eventData.used) {
			// すでに誰かが使った
			return;
		}

		float distance = GetDistanceFromCurvedCamera();
		// Buttons 70 or more units from the camera ignore clicks.
		if (distance >= CLICK_DISTANCE_THRESHOLD) {
			return;
		}

		if (onClick_ != null) {
			onClick_();
		}
		// Marking the event used makes later handlers that check used, like this one, skip the
		// same click.
		eventData.Use();
	}

	// ステージ開放時のアニメーション 終了時にonCompleteが呼ばれます
	// アニメーションの完了を待つ場合はそうする
	public void PlayActivateAction(Action onComplete)
	{
		activateOverlayObj.SetActive(true);	// なぜか変なとこから出てくるので予め消しておく
		activateAction.Play().OnComplete(() =>
		{
			// The overlay is hidden again before the caller's callback runs.
			activateOverlayObj.SetActive(false);
			if (onComplete != null) {
				onComplete();
			}
		});
	}

}
