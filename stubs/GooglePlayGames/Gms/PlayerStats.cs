// Stand-in for Google Play services (Com.Google.Android.Gms.Games.Stats.PlayerStats, a JNI binding of the Play Games plugin): no Java side here; the project only names it.
namespace Com.Google.Android.Gms.Games.Stats
{
    public class PlayerStats
    {
    }
}
