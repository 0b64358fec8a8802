/*
 * Hosts the shop tabs and drives every IShopPopupComponent beneath it. OnAwake collects these
 * components, inactive children included, and initializes each with this popup. OnDestroy unloads
 * them. OnOpen selects the tab named in the prop.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopPopup : Popup<ShopPopup, ShopPopupProp> {
	public enum Category {
		NONE = -1,
		JEWEL, HEART, ITEM, MASCOT
	}

	//====================================================

	[SerializeField]
	EvledorTabPanel categoryTabPanel;
	[SerializeField]
	GameObject heartTab;

	readonly List<IShopPopupComponent> components_ = new List<IShopPopupComponent>();

	public override string[] GetActiveBarOptions() {
		return new string[] {
			"jewel_bar_without_buy",
			"heart_bar_without_buy",
			"cube_bar_option_without_buy"
		};
	}

	protected override void OnAwake() {
		base.OnAwake();

		this.GetComponentsInChildren(true, components_);

		for(int i = 0; i < components_.Count; i++) {
			components_[i].Initialize(this);
		}

		// Heart tab visibility
		heartTab.SetActive(GameConfig.Default.features.heart);
	}

	protected override void OnDestroy() {
		for(int i = 0; i < components_.Count; i++) {
			components_[i].Unload();
		}
	}

	protected override void OnOpen() {
		SetCategory(Prop.ActiveCategory);
	}

	protected override void OnDismiss() {
		// 파티클 정리
		ObjectPoolParticleUtility.StopParticles("ColorPaperEffect2");
	}

	public void SetCategory(Category category) {
		int index = (int)category;

		// NONE is -1, so it leaves the current tab as it is. JEWEL to MASCOT map to tab indices 0
		// to 3.
		if(index >= 0) {
			categoryTabPanel.SetActiveTab(index);
		}
	}
}
