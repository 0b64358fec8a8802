/*
 * Builds three locale keys from an item id once, so "apple" gives "items.apple_name",
 * "items.apple_plural" and "items.apple_desc". Each property looks its key up through Locale.Text
 * on every read.
 */
using UnityEngine;

public struct ItemTextInfo
{
	// locales_ 참조
	string titleId_;
	string pluralId_;
	string descId_;

	ItemTextInfo(string itemId)
	{
		titleId_ = "items." + itemId + "_name";
		pluralId_ = "items." + itemId + "_plural";
		descId_ = "items." + itemId + "_desc";
	}

	public string Name {
		get {
			return Locale.Text(titleId_);
		}
	}

	public string Plural {
		get {
			return Locale.Text(pluralId_);
		}
	}

	public string Desc {
		get {
			return Locale.Text(descId_);
		}
	}

	public static ItemTextInfo Create(string itemId)
	{
		return new ItemTextInfo(itemId);
	}
}
