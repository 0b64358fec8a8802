using System;

/// <summary>
/// Tells whether the player has premium (no ads, no gates, unlimited hearts). Premium comes only
/// from a paid build (features.isPremium) or from the bought premium upgrade, which the player
/// state keeps as its boughtPremium flag and passes in through EnablePremium at login or purchase.
/// </summary>
public sealed class PremiumChecker
{
    private GameFeatures features_;
    private bool premiumBought_;

    /// <summary>
    /// Raised whenever IsPremiumVersion changes, in either direction.
    /// </summary>
    public event Action OnPremiumUpdate;

    /// <summary>
    /// Raised only when IsPremiumVersion turns from off to on.
    /// </summary>
    public event Action OnPremiumUpgraded;

    public bool IsPremiumVersion
    {
        get
        {
            bool paidBuild = features_ != null && features_.isPremium;
            return paidBuild || premiumBought_;
        }
    }

    /// <summary>
    /// The preferences are not a source of premium: the bought state is re-derived from the player
    /// state at every login, so nothing is read from them here.
    /// </summary>
    public void Initialize(GameFeatures features, MiscPref miscPref)
    {
        features_ = features;
    }

    /// <summary>
    /// Called once the premium upgrade is bought, or at login when the player state says it was.
    /// </summary>
    public void EnablePremium()
    {
        SetPremiumBought(true);
    }

    public void DisablePremium()
    {
        SetPremiumBought(false);
    }

    private void SetPremiumBought(bool bought)
    {
        bool wasPremium = IsPremiumVersion;
        premiumBought_ = bought;
        bool isPremium = IsPremiumVersion;

        if (wasPremium == isPremium)
        {
            return;
        }

        if (OnPremiumUpdate != null)
        {
            OnPremiumUpdate();
        }

        if (isPremium && OnPremiumUpgraded != null)
        {
            OnPremiumUpgraded();
        }
    }
}
