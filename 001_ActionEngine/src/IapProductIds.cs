/*
 * Product kinds, consumable or permanent, and the premium upgrade product ID.
 */
using UnityEngine;

public enum IapProductType
{
    CONSUMABLE,
    PERMANENT,
}

public static class IapProductIds
{
    public const string PREMIUM_UPGRADE = "premium_upgrade";
}
