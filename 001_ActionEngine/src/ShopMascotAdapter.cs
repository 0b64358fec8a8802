/*
 * Supplies the mascot list with its item count, the size and pivot of each cell, and each cell's
 * content. Sizes depend on mascot order in the data provider: the last mascot of each set gets 50
 * extra width. OnFillItem reads the active mascot id and ownership to set the board, model, check
 * mark, gray tint and rotation.
 */
using UnityEngine;

/// <summary>
/// 캐릭터 리스트
/// </summary>
public sealed class ShopMascotAdapter : EvledorListAdapter<ShopMascotItem> {
	MascotDataProvider provider_;
	PlayerMascotService mascotService_;
	PlayerInventoryService inventoryService_;

	int totalCount_;  // 전체 아이템 수

	protected override void OnInitialize() {
		base.OnInitialize();

		// 마스코트 data, state 참조
		provider_ = Backpack.Locator.Resolve<DataManager>().GetProvider<MascotDataProvider>();
		PlayerStateManager playerStateManager = Backpack.Locator.Resolve<PlayerStateManager>();
		mascotService_ = playerStateManager.GetService<PlayerMascotService>();
		inventoryService_ = playerStateManager.GetService<PlayerInventoryService>();

		// 전체 마스코트 수
		totalCount_ = provider_.GetAllMascotCount();
	}

	// EvledorListAdapter의 virtual 메서드 //////////////////////////////////////

	public override int GetItemCount() {
		return totalCount_;
	}

	public override Vector2 GetItemPivot(int index) {
		Vector2 itemSize = GetItemSize(index);
		// The pivot sits at the middle of the minimum-width part, so any extra width extends to
		// the right. For example, a minimum width of 200 in a 250-wide cell gives a pivot x of 100
		// / 250 = 0.4; otherwise it is 0.5.
		float minimumWidth = GetMinimumItemSize().x * 0.5f;
		return new Vector2(minimumWidth / itemSize.x, 0.5f);
	}

	public override Vector2 GetItemSize(int index) {
		Vector2 itemSize = GetMinimumItemSize();
		// The last index has no next mascot to compare with, so it keeps the minimum size. With
		// zero or one mascots, every index takes this path.
		if(index >= totalCount_ - 1) {
			return itemSize;
		}

		MascotData mascotData = provider_.GetDataByIndex(index);
		MascotData nextData = provider_.GetDataByIndex(index + 1);
		// A change of set between neighbours marks the end of a group.
		bool isEndOfGroup = mascotData.set != nextData.set;

		if(isEndOfGroup) {
			itemSize.x += 50f;
		}

		return itemSize;
	}

	public override void OnFillItem(int index, ShopMascotItem item) {
		// 마스코트 상태 조회
		MascotData mascotData = provider_.GetDataByIndex(index);
		string actMascotId = mascotService_.ActiveMascotId;
		bool activeState = actMascotId == mascotData.id;
		bool buyState = inventoryService_.IsOwnedMascot_Unsafe(mascotData.id);

		// 새 속성 설정
		bool boardVisible = mascotData.set != null;
		MascotResource resource = provider_.GetResource(mascotData.id);

		item.SetBoardVisible(boardVisible);
		item.SetBoardActive(buyState);
		item.SetModel(resource.displayMesh, resource.position, resource.rotation, resource.scale);
		item.SetChecked(activeState);
		item.SetGray(!buyState);
		item.SetRotation(buyState);
	}
}
