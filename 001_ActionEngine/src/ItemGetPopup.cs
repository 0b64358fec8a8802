/*
 * Shows an item the player received, with its count and a message. A non-null CheckboxText
 * replaces the item-name label with a checkbox, and the box's value at dismissal goes to
 * OnChecked. IsDismissable returns false, and the OK button calls Dismiss. Callers build the prop
 * with the chained setters before opening the popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public sealed class ItemGetPopupProp : PopupProp<ItemGetPopupProp>
{
	public string ItemId { get; private set; }
	public int ItemCount { get; private set; }
	public string CustomMessage { get; private set; }
	public string CheckboxText { get; private set; }
	/// <summary>
	/// Called on dismissal with the checkbox value. It is invoked whenever set, even outside
	/// checkbox mode.
	/// </summary>
	public Action<bool> OnChecked { get; private set; }
	public bool DefaultChecked { get; private set; }
	public string[] BarOptions { get; private set; }

	public ItemGetPopupProp SetItemId(string itemId) {
		ItemId = itemId;
		return this;
	}

	public ItemGetPopupProp SetItemCount(int count) {
		ItemCount = count;
		return this;
	}

	public ItemGetPopupProp SetCustomMessage(string message) {
		CustomMessage = message;
		return this;
	}

	public ItemGetPopupProp SetCheckboxText(string checkboxText) {
		CheckboxText = checkboxText;
		return this;
	}

	public ItemGetPopupProp SetOnChecked(Action<bool> onChecked) {
		OnChecked = onChecked;
		return this;
	}
	
	public ItemGetPopupProp SetDefaultChecked(bool @checked) {
		DefaultChecked = @checked;
		return this;
	}

	public ItemGetPopupProp SetBarOptions(string[] barOptions) {
		BarOptions = barOptions;
		return this;
	}
}

public sealed class ItemGetPopup : Popup<ItemGetPopup, ItemGetPopupProp>
{
	[SerializeField] private Text messageText;
	[SerializeField] private Image iconImg;
	[SerializeField] private Text countText;
	
	[Header("Label")]
	[SerializeField] private GameObject labelGroup;
	[SerializeField] private Text labelText;
	
	[Header("Checkbox")]
	[SerializeField] private GameObject checkboxGroup;
	[SerializeField] private EvledorCheckbox checkbox;
	[SerializeField] private Text checkboxText;
	
	[SerializeField] private EvledorButton okButton;
	
	protected override void OnAwake() {
		okButton.SetClickHandler(() => Dismiss());
	}
	
	public override string[] GetActiveBarOptions() {
		// Without bar options from the caller, jewel, heart and cube bars are shown.
		if (Prop != null && Prop.BarOptions != null) {
			return Prop.BarOptions;
		}
		return new [] {
			"jewel_bar_without_buy",
			"heart_bar_without_buy",
			"cube_bar_option_without_buy",
		};
	}
	
	protected override void OnOpen() {
		// An empty string still selects checkbox mode; only null selects the label.
		bool isCheckboxMode = Prop.CheckboxText != null;
		checkboxGroup.SetActive(isCheckboxMode);
		labelGroup.SetActive(!isCheckboxMode);

		if (isCheckboxMode) {
			checkboxText.text = Prop.CheckboxText;
			checkbox.Value = Prop.DefaultChecked;
		} else {
			ItemTextInfo itemTextInfo = ItemTextInfo.Create(Prop.ItemId);
			labelText.text = itemTextInfo.Name;
		}

		// Sprites load by item id from the items folder under Resources. A missing sprite leaves
		// the image empty.
		iconImg.sprite = Resources.Load<Sprite>("items/" + Prop.ItemId);
		countText.text = Prop.ItemCount.ToString();

		if (Prop.CustomMessage != null) {
			messageText.text = Prop.CustomMessage;
		} else {
			messageText.text = Locale.Text("item_get_popup.default_message");
		}
	}

	public override bool IsDismissable() {
		return false;
	}

	protected override void OnDismiss() {
		if (Prop.OnChecked != null) {
			// Runs on every dismissal and reads the checkbox even when the popup was in label
			// mode.
			Prop.OnChecked(checkbox.Value);
		}
	}
}
