/*
 * Feeds inbox posts into a list view. The adapter keeps its own copy of the posts, rebuilds the
 * list whenever that copy changes, and fills each row from one post. Request posts show the
 * sender's profile picture and others show an item sprite. Claim and delete clicks go to the
 * handlers the owner sets through SetHandlers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Backpack;
using SocialGaming;

public sealed class InboxAdapter : EvledorListAdapter<InboxListItem>
{
	private IGamingBridge gamingBridge_;

	private Action<PostInfo> onPostClaim_;
	private Action<PostInfo> onPostDelete_;

	/// <summary>
	/// SetPosts copies the caller's posts into this list, so later changes to the caller's list
	/// don't reach the view. Posts exposes this same list.
	/// </summary>
	private readonly List<PostInfo> posts_ = new List<PostInfo>();
	public List<PostInfo> Posts { get { return posts_; } }

	protected override void OnInitialize() {
		gamingBridge_ = Locator.Resolve<IGamingBridge>();
	}

	public void SetPosts(List<PostInfo> posts) {
		posts_.Clear();
		if (posts != null) {
			posts_.AddRange(posts);
		}
		
		UpdateList();
	}

	public void Remove(int postIdx) {
		// Looks a post up by its idx field, not by list position. An unknown idx leaves the list
		// unchanged and skips the rebuild.
		int index = posts_.FindIndex(x => x.idx == postIdx);
		if (index < 0) {
			return;
		}

		posts_.RemoveAt(index);

		UpdateList();
	}

	public override int GetItemCount() {
		return posts_?.Count ?? 0;
	}

	public override void OnFillItem(int index, InboxListItem item) {
		var post = posts_[index];
		
		// The lambdas capture this post, so a click reports the post the row held when it was last
		// filled.
		item.SetOnClaimClick(() => OnPostClaim(post));
		item.SetOnDeleteClick(() => OnPostDelete(post));

		if (post.IsRequest()) {
			item.SelectIconType(InboxListItem.IconType.PROFILE);
			item.SetProfileImage(gamingBridge_.GetProfilePictureUrl(post.senderId));
		} else {
			item.SelectIconType(InboxListItem.IconType.ICON);
			item.SetIcon(GetIcon(post));
		}

		string senderName = gamingBridge_.GetName(post.senderId);
		item.SetSenderText(senderName);
		item.SetTitleText(Locale.Text("inbox_popup." + post.title + "_title"));
		item.SetExpiryDate(post.expiry_utc);
		
		bool isRequest = post.IsRequest();
		item.SetButtonType(isRequest ? InboxListItem.ButtonType.DEL_AND_ACCEPT : InboxListItem.ButtonType.CLAIM);
	}

	private Sprite GetIcon(PostInfo post) {
		if (post.IsRequest()) {
			return null;
		}
		
		// The post title doubles as the item id for the sprite path.
		string itemId = post.title;
		string path = ResPath.GetItemSpritePath(itemId);
		return Resources.Load<Sprite>(path);
	}

	public void SetHandlers(Action<PostInfo> onPostClaim, Action<PostInfo> onPostDelete) {
		onPostClaim_ = onPostClaim;
		onPostDelete_ = onPostDelete;
	}

	private void OnPostClaim(PostInfo post) {
		onPostClaim_?.Invoke(post);
	}

	private void OnPostDelete(PostInfo post) {
		onPostDelete_?.Invoke(post);
	}
}
