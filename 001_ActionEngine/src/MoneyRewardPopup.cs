/*
 * Shows a cube or jewel reward. On open it starts the TopCanvas collecting effect for the count,
 * logs a reward event, and fills the title, count and icon. The bar options and sprite follow the
 * money type. For cubes, the gacha panel is hidden at open and shown if able once the open
 * animation completes; clicking it dismisses the popup. Dismissal kills both collecting effects
 * regardless of type.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public sealed class MoneyRewardPopupProp : PopupProp<MoneyRewardPopupProp>
{
	public string Title { get; private set; }
	public MoneyRewardPopup.MoneyType MoneyType { get; private set; }
	public int Count { get; private set; }

	public MoneyRewardPopupProp SetTitle(string title) {
		Title = title;
		return this;
	}

	public MoneyRewardPopupProp SetMoneyType(MoneyRewardPopup.MoneyType moneyType) {
		MoneyType = moneyType;
		return this;
	}

	public MoneyRewardPopupProp SetCount(int count) {
		Count = count;
		return this;
	}
}

public sealed class MoneyRewardPopup : Popup<MoneyRewardPopup, MoneyRewardPopupProp>
{
	public enum MoneyType
	{
		CUBE,
		JEWEL,
	}

	[SerializeField] private Transform effectParent;
	[SerializeField] private GachaPanel gachaPanel;
	[SerializeField] private Text titleText;
	[SerializeField] private Text countText;
	
	[Header("Icon")]
	[SerializeField] private Image iconImg;
	[SerializeField] private Sprite cubeSpr;
	[SerializeField] private Sprite jewelSpr;

	public override string[] GetActiveBarOptions() {
		return Prop.MoneyType == MoneyType.CUBE ? 
			new [] { "cube_bar_option_without_buy", } :
			new [] { "jewel_bar_without_buy", };
	}

	protected override void OnAwake() {
		// The gacha panel's click handler is what closes this popup.
		gachaPanel.SetClickHandler(() => Dismiss());
	}

	protected override void OnOpen() {
		PlayCollectingMoney();
		gachaPanel.Hide();
		
		titleText.text = Prop.Title;
		countText.text = Prop.Count.ToString();
		iconImg.sprite = (Prop.MoneyType == MoneyType.CUBE) ? cubeSpr : jewelSpr;
	}

	protected override void OnOpenComplete() {
		if (Prop.MoneyType == MoneyType.CUBE) {
			gachaPanel.ShowIfAble();
		}
	}

	protected override void OnDismiss() {
		KillCollectingMoney();
	}

	private void PlayCollectingMoney() {
		if (Prop.MoneyType == MoneyType.CUBE) {
			// The effect and the log event use the same count, and OnOpen calls this once, so each
			// opening logs the reward once.
			TopCanvas.instance.PlayCollectingCubes(effectParent, Prop.Count, 1.0f, 0f, null);
			LogMediator.LogEvent("item", "reward_cube", Prop.Count);
		} else {
			TopCanvas.instance.PlayCollectingJewel(effectParent, Prop.Count, null);
			LogMediator.LogEvent("item", "reward_jewel", Prop.Count);
		}
	}

	private void KillCollectingMoney() {
		// Both effects are killed without checking the money type, so dismissal needs no record of
		// which one played.
		TopCanvas.instance.KillCollectingCubes(true);
		TopCanvas.instance.KillCollectingJewel(true);
	}
}
