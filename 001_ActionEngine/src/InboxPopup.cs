/*
 * Runs the inbox popup. It loads posts from the gaming bridge into an InboxAdapter, switches
 * between the list and a login, empty or fetching notice, and handles claiming and deleting posts.
 * Claims branch on the post title. Heart and key requests send a heart or key back unless the
 * sender got one recently, and heart and key gifts mark the post read and then apply the gift. Any
 * other post with a dictionary payload adds an item to the inventory. Successful actions remove
 * the post by its idx; the adapter then rebuilds its list, which re-runs UpdateNotice through
 * OnUpdateList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityPromise;
using Backpack;
using SocialGaming;
using Puppy.WorldData;

#pragma warning disable 0649

/// <summary>
/// Item details read from a post's payload dictionary. Missing keys give a null item id and tag and
/// a count of zero.
/// </summary>
public struct PostItemInfo
{
	public string itemId;
	public int count;
	public string tag;

	/// <summary>
	/// Returns null only when there is no dictionary. OnPostClaim uses that null to tell item posts
	/// from posts it rejects.
	/// </summary>
	public static PostItemInfo? FromDictionary(Dictionary<string, object> dict) {
		if (dict == null) {
			return null;
		}

		return new PostItemInfo {
			itemId = dict.GetValue<string>("itemId", null),
			count = dict.GetValue<int>("count", 0),
			tag = dict.GetValue<string>("tag", null),
		};
	}
}

public sealed class InboxPopup : Popup<InboxPopup, DefaultPopupProp>
{
	/// <summary>
	/// Chooses which notice layer covers the list; NONE shows the list itself.
	/// </summary>
	private enum NoticeType
	{
		NONE,
		LOGIN,
		EMPTY,
		FETCHING,
	}

	[SerializeField] private InboxAdapter adapter;
	[SerializeField] private EvledorButton inviteButton;
	[SerializeField] private EvledorButton requestHeartButton;
	[SerializeField] private EvledorButton contactButton;
	[SerializeField] private GameObject listBody;
	[SerializeField] private GameObject socialButtons;

	[Header("Notice")]
	[SerializeField] private GameObject noticeGroupObj;
	[SerializeField] private GameObject emptyNotice;
	[SerializeField] private GameObject loginNotice;
	[SerializeField] private SpinnerLayer fetchingSpinner;

	[Header("Login")]
	[SerializeField] private EvledorButton loginButton;

	private IGamingBridge gamingBridge_;
	private WorldDataManager worldDataManager_;
	private SocialGamingMediator socialGamingMedidator_;
	private PremiumChecker premiumChecker_;
	private PlayerHeartService heartService_;
	private PlayerInventoryService inventoryService_;
	private PlayerGameService gameService_;

	protected override void OnAwake() {
		gamingBridge_ = Locator.Resolve<IGamingBridge>();
		worldDataManager_ = Locator.Resolve<WorldDataManager>();
		socialGamingMedidator_ = Locator.Resolve<SocialGamingMediator>();
		premiumChecker_ = Locator.Resolve<PremiumChecker>();

		var playerStateManager = Locator.Resolve<PlayerStateManager>();
		heartService_ = playerStateManager.GetService<PlayerHeartService>();
		inventoryService_ = playerStateManager.GetService<PlayerInventoryService>();
		gameService_ = playerStateManager.GetService<PlayerGameService>();

		inviteButton.SetClickHandler(OnInviteClick);
		requestHeartButton.SetClickHandler(OnRequestHeartClick);
		contactButton.SetClickHandler(OnContactClick);
		loginButton.SetClickHandler(OnLoginClick);
		adapter.SetHandlers(OnPostClaim, OnPostDelete);
		// Every adapter rebuild re-runs UpdateNotice, so the empty notice follows removals and new
		// fetches without extra calls.
		adapter.OnUpdateList += UpdateNotice;
	}

	private void OnInviteClick() {
		gamingBridge_.CheckHealth()
					 .Then(() => {
						 FBHelper.AppInvite();
					 })
					 .WithSpinner()
					 .HandleErrorMessages()
					 .Run();
	}

	private void OnRequestHeartClick() {
		gamingBridge_.SendHeartRequest()
					 .Then((bool success) => {
						 if (!success) {
							 return;
						 }

						 UIHelper.OpenPositiveMessage("inbox_popup.send_heart_req_complete");
					 })
					 .WithSpinner()
					 .HandleErrorMessages()
					 .Run();
	}

	private void OnContactClick() {
		UIHelper.SendSupportMail();
	}

	private void OnLoginClick() {
		socialGamingMedidator_.Authorize()
							  .Then(() => {
								  Refresh();
							  })
							  .WithSpinner()
							  .HandleErrorMessages()
							  .Run();
	}

	protected override void OnOpen() {
		Refresh();
		// These handlers are added on each open and removed in OnDismiss, so they don't pile up
		// across reopenings.
		gamingBridge_.OnAuthStatusChanged += UpdateSocialButtons;
		premiumChecker_.OnPremiumUpdate += UpdateSocialButtons;
		UpdateSocialButtons();
	}

	protected override void OnDismiss() {
		gamingBridge_.OnAuthStatusChanged -= UpdateSocialButtons;
		premiumChecker_.OnPremiumUpdate -= UpdateSocialButtons;
	}

	private void UpdateSocialButtons() {
		bool isAuthorized = gamingBridge_.IsAuthorized();
		socialButtons.SetActive(isAuthorized);
		
		// The heart request button shows only outside the premium version, set apart from the
		// authorization check above.
		requestHeartButton.gameObject.SetActive(!premiumChecker_.IsPremiumVersion);
	}

	public override string[] GetActiveBarOptions() {
		return new [] {
			"heart_bar_without_buy",
		};
	}

	private void Refresh() {
		// A signed-out player sees the login notice at once. For a signed-in player, the fetch
		// shows the spinner, fills the adapter, and recomputes the notice in Finally even when the
		// fetch fails.
		UpdateNotice();

		if (gamingBridge_.IsAuthorized()) {
			gamingBridge_.GetPosts()
						 .Before(() => {
							 SetNoticeVisible(NoticeType.FETCHING);
						 })
						 .Then((List<PostInfo> posts) => {
							 // The popup may have closed while the fetch was pending; the posts
							 // are then dropped.
							 if (gameObject == null || !gameObject.activeInHierarchy) {
								 return;
							 }
							 
							 adapter.SetPosts(posts);
						 })
						 .HandleErrorMessages()
						 .Finally(() => {
							 UpdateNotice();
						 })
						 .Run();
		}
	}

	private void OnPostClaim(PostInfo post) {
		if (!gamingBridge_.IsAuthorized()) {
			return;
		}
		if (!CheckIfPostClaimable(post)) {
			return;
		}

		// Null when the payload is not a string-keyed dictionary.
		PostItemInfo? postItem = PostItemInfo.FromDictionary(post.payload as Dictionary<string, object>);

		// Titles are checked in this order, so heart_req and key_req are handled as requests even
		// when they carry a payload. Only titles outside these four fall through to the item or
		// wrong-post branches.
		if (post.title == "heart_req") {
			ReadHeartRequestPost(post);
		} else if (post.title == "key_req") {
			ReadKeyRequestPost(post, postItem.Value);
		} else if (post.title == "heart") {
			ReadHeartPost(post, postItem.Value);
		} else if (post.title == "key") {
			ReadKeyPost(post, postItem.Value);
		} else if (postItem != null) {
			ReadItemPost(post, postItem.Value);
		} else {
			UIHelper.OpenNegativeMessage(Locale.Text("inbox_popup.wrong_post"));
		}
	}

	private void ReadHeartRequestPost(PostInfo post) {
		// Checks recent heart recipients first: a sender already listed gets an unavailable
		// message, and the post stays. Otherwise the heart is sent with the post's idx, and the
		// post leaves the list only if the bridge reports success.
		gamingBridge_.GetRecentlySentIds("heart")
					 .Then(x => {
						 if (x != null && x.Contains(post.senderId)) {
							 UIHelper.OpenNegativeMessage("inbox_popup.sending_heart_unavailable");
							 return Promise.Null();
						 } else {
							 return gamingBridge_.SendHeart(new List<string> { post.senderId }, post.idx)
							 .Then((bool success) => {
								 if (!success) {
									 return;
								 }
								 
								 RemovePostFromList(post.idx);
								 UIHelper.OpenPositiveMessage("inbox_popup.send_heart_complete");
							 })
							 .AsNull();
						 }
					 })
					 .WithSpinner()
					 .HandleErrorMessages()
					 .Run();
	}

	private void ReadKeyRequestPost(PostInfo post, PostItemInfo postItem) {
		// Same flow as heart requests, except that the payload's tag is passed to SendKey along
		// with the sender and post idx.
		gamingBridge_.GetRecentlySentIds("key")
					 .Then(x => {
						 if (x != null && x.Contains(post.senderId)) {
							UIHelper.OpenNegativeMessage("inbox_popup.sending_key_unavailable");
							return Promise.Null();
						 } else {
							 return gamingBridge_.SendKey(postItem.tag, new List<string> { post.senderId }, post.idx)
							 .Then((bool success) => {
								 if (!success) {
									 return;
								 }
								 
								 RemovePostFromList(post.idx);
								 UIHelper.OpenPositiveMessage("inbox_popup.send_key_complete");
							 })
							 .AsNull();
						 }
					 })
					 .WithSpinner()
					 .HandleErrorMessages()
					 .Run();
	}

	/// <summary>
	/// The bridge marks the post read first. Hearts are added only when the heart service reports
	/// them refillable, yet the post is removed and the result popup shown either way.
	/// </summary>
	private void ReadHeartPost(PostInfo post, PostItemInfo postItem) {
		gamingBridge_.ReadPost(post.idx)
					 .Then(() => {
						 if (heartService_.IsHeartRefillable()) {
							 heartService_.IncreaseHeart(postItem.count);
						 }
						
						 RemovePostFromList(post.idx);
						
						 ShowGiftResultPopup_Heart(post, postItem);
					 })
					 .WithSpinner()
					 .HandleErrorMessages()
					 .Run();
	}

	/// <summary>
	/// Opens the result popup in checkbox mode, ticked by default. If the box is ticked at
	/// dismissal, a heart goes back to the sender unless one was sent recently. Unlike the request
	/// path, -1 is passed in place of a post idx, and no post is removed here.
	/// </summary>
	private void ShowGiftResultPopup_Heart(PostInfo post, PostItemInfo itemInfo) {
		Popup<ItemGetPopup, ItemGetPopupProp>.Create()
			 .SetCustomMessage(Locale.Text("item_get_popup.heart_msg"))
			 .SetItemId("heart")
			 .SetItemCount(itemInfo.count)
			 .SetCheckboxText(Locale.Text("item_get_popup.give_heart_in_return"))
			 .SetDefaultChecked(true)
			 .SetBarOptions(new [] { "heart_bar_without_buy" })
			 .SetOnChecked((bool giveHeart) => {
				 if (!giveHeart) {
					 return;
				 }
				 
				 gamingBridge_.GetRecentlySentIds("heart")
				 .Then(x => {
					 if (x != null && x.Contains(post.senderId)) {
						UIHelper.OpenNegativeMessage("inbox_popup.sending_heart_unavailable");
						return Promise.Null();
					 } else {
						var send_promise = gamingBridge_.SendHeart(new List<string> { post.senderId }, -1);
						return send_promise.Then((bool success) => {
										 if (!success) {
											 return;
										 }
										 
										 UIHelper.OpenPositiveMessage("inbox_popup.send_heart_complete");
									 })
									 .AsNull();
					 }
				 })
				 .WithSpinner()
				 .HandleErrorMessages()
				 .Run();
			 })
			 .Open();
	}

	private void ReadKeyPost(PostInfo post, PostItemInfo postItem) {
		// Unlocking starts only after the bridge confirms the read, and removal waits on the
		// promise UnlockGateKey returns.
		gamingBridge_.ReadPost(post.idx)
					 .Then(x => UnlockGateKey(post, postItem))
					 .Then(() => {
						 RemovePostFromList(post.idx);
					 })
					 .WithSpinner()
					 .HandleErrorMessages()
					 .Run();
	}

	private void ReadItemPost(PostInfo post, PostItemInfo postItem) {
		gamingBridge_.ReadPost(post.idx)
					 .Then(() => {
						 // The inventory is credited before the post is removed and the item popup
						 // opens.
						 inventoryService_.IncreaseItem(postItem.itemId, postItem.count);
						 RemovePostFromList(post.idx);
						 
						 Popup<ItemGetPopup, ItemGetPopupProp>.Create()
						      .SetItemId(postItem.itemId)
						      .SetItemCount(postItem.count)
						      .Open();
					 })
					 .WithSpinner()
					 .HandleErrorMessages()
					 .Run();
	}

	private Promise<object> UnlockGateKey(PostInfo post, PostItemInfo postItem) {
		bool isStayInGate = gameService_.IsStayInGate();
		int stayLevel = gameService_.GetStayLevel();
		// The key's tag holds the gate level as an integer string; int.Parse throws for anything
		// else.
		int postLevel = int.Parse(postItem.tag);

		// 열쇠를 준 사람과, 현재 성안에 있는 성이 같은지 확인한다.
		if (!isStayInGate || stayLevel != postLevel) {
			UIHelper.OpenNegativeMessage("inbox_popup.gate_not_found");
			return Promise.Null();
		}

		LevelId levelId = LevelId.WorldLevel(postLevel);
		GateData gateData = worldDataManager_.GetGateData(levelId);
		PlayerGateState gateState = gameService_.GetGateState(levelId);
		
		// Wrapping the unlock and its popup in a promise lets them run as a step of the caller's
		// chain.
		return Promise.Action(() => {
			gameService_.UnlockLockerBySocial(levelId, post.senderId);
			
			// 열쇠를 사용했습니다 팝업 표시.
			Popup<GateUnlockPopup, GateUnlockPopupProp>.Create()
			     .SetData(gateData)
			     .SetState(gateState)
			     .Open();
		});
	}

	private bool CheckIfPostClaimable(PostInfo post) {
		// Heart gifts are refused up front when hearts are neither unlimited now nor refillable.
		// Other titles always pass.
		if (post.title == "heart" && !heartService_.IsUnlimitedNow() && !heartService_.IsHeartRefillable()) {
			UIHelper.OpenOpErrorMessage(51);
			return false;
		}

		return true;
	}

	private void OnPostDelete(PostInfo post) {
		// Signed-out players' delete clicks are ignored, as in OnPostClaim.
		if (!gamingBridge_.IsAuthorized()) {
			return;
		}
		
		gamingBridge_.DeletePost(post.idx)
					 .Then(() => {
						 RemovePostFromList(post.idx);
					 })
					 .WithSpinner()
					 .HandleErrorMessages()
					 .Run();
	}

	private void RemovePostFromList(int postIdx) {
		adapter.Remove(postIdx);
	}

	private void UpdateNotice() {
		// Also guards calls from the adapter or a finished fetch that arrive after the popup is
		// hidden.
		if (gameObject == null || !gameObject.activeInHierarchy) {
			return;
		}

		bool isAuthorized = gamingBridge_.IsAuthorized();
		if (!isAuthorized) {
			SetNoticeVisible(NoticeType.LOGIN);
			return;
		}
		
		var posts = adapter.Posts;
		bool isEmpty = posts == null || posts.Count == 0;
		SetNoticeVisible(isEmpty ? NoticeType.EMPTY : NoticeType.NONE);
	}

	/// <summary>
	/// Exactly one of the list body and the notice group is active. Inside the group, only the
	/// layer for the given type shows, and FETCHING shows just the spinner.
	/// </summary>
	private void SetNoticeVisible(NoticeType noticeType) {
		noticeGroupObj.SetActive(noticeType != NoticeType.NONE);
		listBody.SetActive(noticeType == NoticeType.NONE);
		
		emptyNotice.SetActive(noticeType == NoticeType.EMPTY);
		loginNotice.SetActive(noticeType == NoticeType.LOGIN);
		fetchingSpinner.SetVisible(noticeType == NoticeType.FETCHING);
	}
}
