/*
 * Shows one inbox post as a list row: an item icon or a profile picture, title, sender, a
 * countdown to expiry, and either a claim button or delete plus accept buttons. While the row is
 * enabled, a coroutine redraws the countdown once a second against PlayerStateManager.UtcNow.
 * SetExpiryDate also redraws at once, so a newly filled row doesn't wait for the next tick.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public sealed class InboxListItem : EvledorListItem
{
	public enum IconType { ICON, PROFILE }
	public enum ButtonType { CLAIM, DEL_AND_ACCEPT }

	[SerializeField] private Image iconImage;

	[SerializeField] private GameObject profileObj;
	[SerializeField] private EvledorProfileImage profileImg;

	[SerializeField] private Text titleText;
	[SerializeField] private Text dateText;
	[SerializeField] private Text senderText;
	[SerializeField] private Text claimButtonText;
	
	[SerializeField] private EvledorButton deleteButton;
	[SerializeField] private EvledorButton claimButton;

	private DateTime expiryDate_utc_ = DateTime.UtcNow;

	public void SelectIconType(IconType type) {
		iconImage.gameObject.SetActive(type == IconType.ICON);
		profileObj.SetActive(type == IconType.PROFILE);
	}

	public void SetIcon(Sprite icon) {
		iconImage.sprite = icon;
	}

	public void SetProfileImage(string url) {
		profileImg.SetImage(url, true);
	}

	public void SetTitleText(string text) {
		titleText.text = text;
	}

	public void SetSenderText(string sender) {
		senderText.text = Locale.Format("inbox_popup.sender", sender ?? string.Empty);
	}

	public void SetExpiryDate(DateTime expiryDate_utc) {
		expiryDate_utc_ = expiryDate_utc;
		UpdateExpiryDate();
	}

	public void SetButtonType(ButtonType buttonType) {
		deleteButton.gameObject.SetActive(buttonType == ButtonType.DEL_AND_ACCEPT);
		// The claim button is visible in both modes; only its label switches between claim and
		// accept.
		claimButton.gameObject.SetActive(true);
		if (buttonType == ButtonType.CLAIM) {
			claimButtonText.text = Locale.Text("inbox_popup.claim_btn");
		} else if (buttonType == ButtonType.DEL_AND_ACCEPT) {
			claimButtonText.text = Locale.Text("inbox_popup.accept_btn");
		}
	}
	
	public void SetOnDeleteClick(Action onClick) {
		deleteButton.SetClickHandler(onClick);
	}

	public void SetOnClaimClick(Action onClick) {
		claimButton.SetClickHandler(onClick);
	}

	private void OnEnable() {
		StartCoroutine(CoUpdateExpiryDate());
	}

	private IEnumerator CoUpdateExpiryDate() {
		// Loops with no exit. Unity stops it when the row's GameObject is deactivated, and
		// OnEnable starts a new one.
		while (true) {
			UpdateExpiryDate();
			yield return new WaitForSeconds(1f);
		}
	}

	private void UpdateExpiryDate() {
		var delta = expiryDate_utc_ - PlayerStateManager.UtcNow;
		int minutes = (int)delta.TotalMinutes;
		// Past expiry the delta is negative and is clamped to zero minutes.
		dateText.text = FormatDaysAndHours(Mathf.Max(0, minutes));
	}

	private static string FormatDaysAndHours(int time_min) {
		const int HOUR_PER_DAY = 24;
		const int MIN_PER_HOUR = 60;
		// For 1530 minutes: days = 1530 / 1440 = 1, hours = 90 / 60 = 1, minutes = 30. Since days
		// is above zero, the text shows days and hours and drops the minutes.
		int days = time_min / (HOUR_PER_DAY * MIN_PER_HOUR);
		int hours = (time_min - (days * HOUR_PER_DAY * MIN_PER_HOUR)) / MIN_PER_HOUR;
		int minutes = time_min - (days * HOUR_PER_DAY * MIN_PER_HOUR + hours * MIN_PER_HOUR);

		if (days > 0) {
			return Locale.Format("inbox_popup.remaining_time_days", days, hours);
		} else {
			return Locale.Format("inbox_popup.remaining_time_hours", hours, minutes);
		}
	}
}
