using UnityEngine;
using UnityEngine.UI;

/*
 * 구성
 * ShopMascotItem
 *   - ModelMesh (transform 제어)
 *   - CorrectRoot - Model Root - Model (scale 제어)
 *   - ScaleRoot (scale 제어)
 *   - CheckObj (transform 제어)
 */

public class ShopMascotItem : EvledorFlowListItem {

	[SerializeField]
	MeshFilter modelMf;
	[SerializeField]
	Transform modelTr;
	[SerializeField]
	Transform modelParentTr;
	[SerializeField]
	Transform scalerTr;
	[SerializeField]
	GameObject checkObj;
	[SerializeField]
	ColorMultiplier colorObj;
	[SerializeField]
	EvledorButton button;
	[SerializeField]
	[Header("Board")]
	Image boardImg;
	[SerializeField]
	Sprite boardOnSpr;
	[SerializeField]
	Sprite boardOffSpr;

	bool needRotate_;

	protected override void OnInitialize()
	{
		base.OnInitialize();
		button.SetClickHandler(OnClick);
	}

	// 마스코트를 모은 수준에 따라, 게시판의 디자인을 바꾼다. (기획 요구 사항)
	public void SetBoardVisible(bool boardVisible) {
		boardImg.gameObject.SetActive(boardVisible);
	}

	// 마스코트를 모은 수준에 따라, 게시판의 디자인을 바꾼다. (기획 요구 사항)
	public void SetBoardActive(bool boardActive) {
		boardImg.sprite = boardActive ? boardOnSpr : boardOffSpr;
	}

	// 마스코트가 선택된 상태인지 표시
	public void SetChecked(bool @checked) {
		checkObj.SetActive(@checked);
		UpdateSunray();
	}

	// 마스코트가 회전하는 상태인지 표시
	public void SetRotation(bool rotation) {
		needRotate_ = rotation;
		UpdateModelRotation();
	}

	// 마스코트 모델 정보 셋팅
	public void SetModel(Mesh mesh, Vector3 position, Vector3 rotation, Vector3 scale) {
		modelMf.sharedMesh = mesh;
		modelTr.localPosition = position;
		modelTr.localEulerAngles = rotation;
		modelTr.localScale = scale;
	}

	// 마스코트 셀 그레이 상태 설정
	public void SetGray(bool gray) {
		// A gray cell multiplies by cyan, removing the red channel.
		colorObj.color = gray ? new Color(0, 1f, 1f, 1f) : Color.white;
	}

	// 캐릭터의 회전 상태, 체크 UI 상태를 업데이트
	void Update() {
		UpdateModelRotation();
		UpdateSunray();
	}

	// 마스코트가 회전해야 한다면 회전한다.
	void UpdateModelRotation() {
		if(needRotate_) {
			// One full turn every 8 seconds on unscaled time, so it keeps turning while the game
			// is paused.
			modelParentTr.localRotation = Quaternion.Euler(0, Time.unscaledTime * 360f / 8f, 0);
		} else {
			modelParentTr.localRotation = Quaternion.identity;
		}
	}

	// 체크 아이콘의 회전 상태를 업데이트
	void UpdateSunray() {
		if(!checkObj.activeSelf) {
			return;
		}
		// The check icon turns once every 10 seconds, only while it is visible.
		checkObj.transform.localEulerAngles = new Vector3(0, 0, Time.unscaledTime * 360f / 10f);
	}

	// 마스코트 스케일 설정
	public override void OnUpdateScale(float scale) {
		scalerTr.localScale = Vector3.one * scale;
	}

	void OnClick() {
		EvledorFlowList list = Adapter.List as EvledorFlowList;
		// Tapping a cell scrolls the list so that cell is centered.
		list.MoveToItem(Index, true);
	}
}
