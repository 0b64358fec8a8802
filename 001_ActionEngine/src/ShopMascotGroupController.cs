using UnityEngine;
using UnityEngine.UI;
using UnityPromise;

public sealed class ShopMascotGroupController : MonoBehaviour, IShopPopupComponent {
	[Header("Head")]
	[SerializeField]
	Text nameText;
	[SerializeField]
	Text setText;

	[Header("Bottom")]
	[SerializeField]
	Text countText;
	[SerializeField]
	Text priceText;
	[SerializeField]
	EvledorFlowList characterList;
	[SerializeField]
	ShopMascotAdapter adapter;
	[SerializeField]
	GameObject freeCubeGroup;

	[Header("Buttons")]
	[SerializeField]
	EvledorButton gachaButton;
	[SerializeField]
	EvledorButton buyButton;
	[SerializeField]
	EvledorButton selectButton;
	[SerializeField]
	EvledorButton shareButton;
	[SerializeField]
	EvledorButton freeCubeButton;

	[Header("Effects")]
	[SerializeField]
	GameObject spinFingerObj;

	GamePurchaseManager gamePurchaseManager_;
	AchievementManager achievementManager_;
	GameConfig gameConfig_;
	ShareManager shareManager_;
	MascotDataProvider mascotProvider_;
	PlayerRecordService recordService_;
	PlayerMascotService mascotService_;
	PlayerInventoryService inventoryService_;

	bool initialized_;
	PlayerItemState cubeState_;

	/// <summary>
	/// 구매 중 완성된 세트 ID
	/// </summary>
	string completedSetId_;

	public void Initialize(ShopPopup popup) {
		// controllers
		gamePurchaseManager_ = Backpack.Locator.Resolve<GamePurchaseManager>();
		achievementManager_ = Backpack.Locator.Resolve<AchievementManager>();
		gameConfig_ = Backpack.Locator.Resolve<GameConfig>();
		shareManager_ = Backpack.Locator.Resolve<ShareManager>();

		// state, record
		DataManager dataManager = Backpack.Locator.Resolve<DataManager>();
		mascotProvider_ = dataManager.GetProvider<MascotDataProvider>();
		PlayerStateManager psm = Backpack.Locator.Resolve<PlayerStateManager>();
		recordService_ = psm.GetService<PlayerRecordService>();
		mascotService_ = psm.GetService<PlayerMascotService>();
		inventoryService_ = psm.GetService<PlayerInventoryService>();

		// listeners
		characterList.EnsureAwake();
		// EnsureAwake must run before listeners are added and before MoveToItem below.
		characterList.onItemChange.AddListener(OnItemChange);

		gachaButton.SetClickHandler(SpinGacha);
		buyButton.SetClickHandler(OnBuyClick);
		selectButton.SetClickHandler(OnSelectClick);
		shareButton.SetClickHandler(OnShareClick);

		cubeState_ = inventoryService_.Cube;
		// Cube count changes re-evaluate whether the spin button is enabled.
		cubeState_.Listen(_UpdateSpinButton);

		// 초기 모드 설정: 캐릭터 갯수가 변경될 때 list를 업데이트한다.
		SetAutomaticUIUpdate(true);

		// update gacha button
		UpdateSpinButton(false);

		// 무료 큐브 버튼
		InitFreeCubeGroup();

		// 디폴트: 현재 사용중인 마스코트가 화면에 보이도록한다.
		// 캐싱된 아이템 리스트를 이용하므로 비동기 로드 중에도 오류 발생 안함
		int currentIndex = mascotProvider_.FindIndex(mascotService_.ActiveMascotId);
		// FindIndex gives a negative value when the active character is not in the list, in which
		// case the list stays where it is.
		if(currentIndex >= 0) {
			characterList.MoveToItem(currentIndex, false);
		}

		// 초기화 완료
		initialized_ = true;
	}

	public void Unload() {
		SetAutomaticUIUpdate(false);

		if(cubeState_ != null) {
			cubeState_.Unlisten(_UpdateSpinButton);
			cubeState_ = null;
		}
	}

	void OnEnable() {
		if(!initialized_) {
			return;
		}

		// update the list
		RefreshUI();
		// Moving to the current center again snaps the list after a refresh while the object was
		// hidden.
		characterList.MoveToItem(characterList.CenterItemIndex, false);
	}

	void InitFreeCubeGroup() {
		if(gameConfig_.features.freeCubesForRewardVideo) {
			freeCubeButton.SetClickHandler(OnFreeCubeClick);
		} else {
			freeCubeGroup.SetActive(false);
		}
	}

	void OnItemChange(int index) {
		RefreshActiveMascotUI();
	}

	public void SpinGacha() {
		// Spinable이 아니면 동작 안함
		if(!IsGachaSpinable()) {return;}

		// The result popup's isNew flag relies on resultCount being 1 the first time a character
		// is obtained.
		gamePurchaseManager_.ExecutePurchaseWithoutAsk("mascot_spin")
			.Before(OnBuyBefore)
			.Then(x => {
				OnBuySuccess();
				UpdateSpinFinger();

				RecordManager.Incremental("prizeMachine", 1);

				// guard for exception on product data or serialization error
				if(x.itemId == null) {return Promise.Null();}

				// 뽑기 결과를 출력하여 사용자 witness
				string mascotId = PlayerInventoryService.MascotItemIdToMascotId(x.itemId);
				bool isNew = x.resultCount == 1;

				int idx = mascotProvider_.FindIndex(mascotId);
				return Popup<GachaPopup, GachaPopupProp>.Create()
					.SetOnDismiss(() => {
							// After the popup closes, the list scrolls to the character that was
							// drawn.
							characterList.MoveToItem(idx, true);
					})
					.SetMascot(mascotId)
					.SetIsNew(isNew)
					.OpenAsPromise();
			})
			.Finally(OnBuyFinish)
			.HandleErrorMessages()
			.Run();
	}

	/// <summary>
	/// 스핀 버튼 효과 업데이트
	/// </summary>
	void UpdateSpinFinger() {
		bool spinable = IsGachaSpinable();
		// The hint finger shows only until the prize machine has been used once, and only while a
		// spin is possible.
		bool show = recordService_.GetState("prizeMachine").value <= 0 && spinable;

		spinFingerObj.SetActive(show);
	}

	void OnBuyClick() {
		// The list is centered, so the item in the middle of the screen is the one bought.
		int index = characterList.CenterItemIndex; // 리스트를 가운데 정렬하는 옵션이 켜져 있으므로 index는 화면 중심의 아이템이 된다
		string mascotId = mascotProvider_.GetDataByIndex(index).id;
		characterList.MoveToItem(index, true);

		string productId = GamePurchaseManager.GetMascotProductId(mascotId);

		// 바로 구매 시, 구매 전 확인은 하지 않는다.
		gamePurchaseManager_.ExecutePurchaseWithoutAsk(productId)
			.Before(OnBuyBefore)
			.Then(x => {
				OnBuySuccess();

				// Buy 로그
				LogMediator.LogEvent("item", "buy_mascot", mascotId);

				// 구매 결과 출력 - 이것은 SPIN된 마스코트가 아니다
				return Popup<GachaPopup, GachaPopupProp>.Create()
					.SetMascot(mascotId)
					.SetIsNew(true)
					.SetIsBuyAction(true)
					.OpenAsPromise();
			})
			.Finally(OnBuyFinish)
			.HandleErrorMessages()
			.Run();
	}

	void OnBuyBefore() {
		// Defer to show CollectSetAAction achievement until
		// both mascot obtain event and achievement update event done.
		DeferSetAchievement(true);

		// Defer updating UI until purchasing ends.
		SetAutomaticUIUpdate(false);

		// Defer notification of new set complete until mascot obtain popup is closed.
		completedSetId_ = null;
		// OnBuyFinish must unsubscribe this handler; each OnBuyBefore adds it once, and the pair
		// must stay balanced.
		mascotService_.OnMascotSetComplete += WatchSetComplete;
	}

	void OnBuySuccess() {
		// CollectSetA 도전과제가 명실상부하게 달성되었음
		AchievementManager.Check<CollectSetAAction>();
	}

	void OnBuyFinish() {
		// The set-complete popup is opened after the result popup's promise has finished, so the
		// two never overlap.
		mascotService_.OnMascotSetComplete -= WatchSetComplete;

		// show set complete popup after the mascot popup is closed
		if(completedSetId_ != null) {
			Popup<SetCompletePopup, SetCompletePopupProp>.Create()
				.SetSetId(completedSetId_)
				.Open();
		}

		// UI 갱신 옵션 복원
		DeferSetAchievement(false);
		// Re-enabling runs RefreshUI at once, picking up any count changes missed while updates
		// were off.
		SetAutomaticUIUpdate(true);
	}

	void WatchSetComplete(string setId) {
		completedSetId_ = setId;
	}

	void SetAutomaticUIUpdate(bool updatable) {
		if(updatable) {
			// Pairs with the removal below; calling this with true twice in a row subscribes
			// RefreshUI twice.
			inventoryService_.OnOwnedMascotCountUpdate += RefreshUI;

			// RefreshUI()는 UI 컴포넌트들이 초기화가 완료된 다음 호출해야 한다.
			RefreshUI();
		} else {
			inventoryService_.OnOwnedMascotCountUpdate -= RefreshUI;
		}
	}

	void DeferSetAchievement(bool defer) {
		if(defer) {
			achievementManager_.DeferAchievementAchieved("CollectSetAAction");
		} else {
			achievementManager_.UndeferAchievementAchieved("CollectSetAAction");
		}
	}

	void OnSelectClick() {
		int index = characterList.CenterItemIndex;
		// The active id is compared with the center item, and tapping select on the active
		// character does nothing.
		string mascotId = mascotProvider_.GetResourceByIndex(index).id;
		if(mascotId == mascotService_.ActiveMascotId) {
			return;
		}

		characterList.MoveToItem(index, true);

		// 선택하려고 하는 마스코트를 활성화
		mascotService_.SetActiveMascot(mascotId);

		// UI 갱신
		RefreshUI();

		// 게임 씬에서 교체 메시지 표시
		bool inGameScene = SceneLoader.CurrentScene == "GameScene";
		if(inGameScene) {
			// The message differs when the character is changed during a special level.
			bool isSpecialLevel = inGameScene && GameScene.instance.LevelKind == LevelKind.SPECIAL_LEVEL;
			string message = isSpecialLevel
				? Locale.Text("shop_popup.mascot_change_in_special_level")
				: Locale.Text("shop_popup.mascot_change_in_game_scene");
			Popup<MessagePopup, MessagePopupProp>.Create()
				.SetMessage(message)
				.Open();
		}
	}

	void OnShareClick() {
		// get information
		int index = characterList.CenterItemIndex;
		string mascotId = mascotProvider_.GetDataByIndex(index).id;

		// share
		shareManager_.ShareMascot(mascotId);
	}


	void OnFreeCubeClick() {
		RewardVideoHelper.PlayAndGetFreeCube();
	}

	// UI 갱신
	void RefreshUI() {
		characterList.UpdateList();
		UpdateSpinButton(true);
		RefreshCounter();
		RefreshActiveMascotUI();
	}

	void _UpdateSpinButton() {
		UpdateSpinButton(true);
	}

	void UpdateSpinButton(bool useTween) {
		bool spinable = IsGachaSpinable();
		gachaButton.SetInteractable(spinable, useTween);

		UpdateSpinFinger();
	}

	void RefreshCounter() {
		int ownedCount = inventoryService_.GetOwnedMascotCount();
		int maxCount = mascotProvider_.GetAllMascotCount();
		countText.text = ownedCount + "/" + maxCount;
	}

	// 화면 중심에 캐릭터에 따라 UI 업데이트
	void RefreshActiveMascotUI() {
		int currentIndex = characterList.CenterItemIndex;

		// 캐릭터 정보
		MascotData mascotData = mascotProvider_.GetDataByIndex(currentIndex);
		// Returns early when there is no data for the center index, leaving the previous texts.
		if(mascotData == null) {
			return;
		}

		nameText.text = Locale.Text("mascot." + mascotData.id);

		if(mascotData.set != null) {
			setText.text = Locale.Text("mascot_set." + mascotData.set);
		}
		setText.gameObject.SetActive(mascotData.set != null);
		bool buyState = inventoryService_.IsOwnedMascot_Unsafe(mascotData.id);
		bool activeState = mascotService_.ActiveMascotId == mascotData.id;

		// 버튼
		buyButton.gameObject.SetActive(!buyState);
		selectButton.gameObject.SetActive(buyState);
		shareButton.interactable = buyState;
		selectButton.interactable = !activeState;
		GameProductData productData = gamePurchaseManager_.GetProductData("mascot_default");
		if(productData != null) {
			priceText.text = productData.price.ToString();
		} else {
			priceText.text = "Unavailable";
		}
	}

	bool IsGachaSpinable() {
		GameProductData productData = gamePurchaseManager_.GetProductData("mascot_spin");
		if(productData == null) {
			return false;
		}
		int itemPrice = productData.price;
		// A spin needs at least the spin price in cubes and at least one character not yet owned.
		if(cubeState_.safeCount.UnsafeValue < itemPrice) {
			return false;
		}
		// 스핀할 남은 갯수가 있는지
		if(inventoryService_.IsOwnedAllMascots()) {
			return false;
		}
		return true;
	}
}
