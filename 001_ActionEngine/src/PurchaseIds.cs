/*
 * String IDs for purchasable things; PREMIUM_UPGRADE holds the same string as
 * IapProductIds.PREMIUM_UPGRADE.
 */
using UnityEngine;

public static class PurchaseIds
{
    public const string INSTANT_ACTION = "instant_action";
    public const string HEART = "heart";
    public const string HEART_REFILL = "heart_refill";
    public const string HEART_TIME = "heart_time";
    public const string MASCOT_SPIN = "mascot_spin";
    public const string PREMIUM_UPGRADE = "premium_upgrade";
}
